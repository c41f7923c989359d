/*
 * Defines the charge-creation body and the nested contracts it is built from. ChargeCreateRequest
 * holds a token, a card, a total and an Ecommerce block, and can also nest a PaymentRequest. That
 * PaymentRequest in turn nests External, Reference, Origin (with Location), Price and Disperse.
 * Every node is a plain property bag that is only filled in and serialized, with no checks of its
 * own.
 */
using System.Runtime.Serialization;

namespace VallaVo.Request
{
    [DataContract]
    public class ChargeCreateRequest
    {
        [DataMember(Name = "token")]
        public string token { get; set; }
        [DataMember(Name = "payment")]
        public PaymentRequest payment { get; set; }
        [DataMember(Name = "recurrent")]
        public string recurrent { get; set; }
        [DataMember(Name = "card")]
        public Card card { get; set; }
        [DataMember(Name = "total")]
        public Price total { get; set; }
        [DataMember(Name = "ecommerce")]
        public Ecommerce ecommerce { get; set; }        
    }

    /// <summary>
    /// Carries card holder data alongside the client ip; its keys overlap with Card's, so the same
    /// details can be sent either here or in Card.
    /// </summary>
    [DataContract]
    public class Ecommerce
    {
        [DataMember(Name = "holder_name")]
        public string holderName { get; set; }
        [DataMember(Name = "raw")]
        public string raw { get; set; }
        [DataMember(Name = "expiration")]
        public string expiration { get; set; }
        [DataMember(Name = "cvv")]
        public string cvv { get; set; }
        [DataMember(Name = "ip")]
        public string ip { get; set; }
    }

    [DataContract]
    public class PaymentRequest
    {
        [DataMember(Name = "external")]
        public External external { get; set; }
        [DataMember(Name = "reference")]
        public Reference reference { get; set; }
        [DataMember(Name = "total")]
        public Price total { get; set; }
        [DataMember(Name = "tip")]
        public Price tip { get; set; }
        [DataMember(Name = "origin")]
        public Origin origin { get; set; }
        /// <summary>
        /// With no Name given, DataContractSerializer writes this member under its property name,
        /// "disperse".
        /// </summary>
        [DataMember]
        public Disperse disperse { get; set; }
    }

    [DataContract]
    public class External
    {
        [DataMember(Name = "transaction")]
        public string transaction { get; set; }
        [DataMember(Name = "application_key")]
        public string application_key { get; set; }
    }

    [DataContract]
    public class Origin
    {
        [DataMember(Name = "device")]
        public string device { get; set; }
        [DataMember(Name = "ip")]
        public string ip { get; set; }
        [DataMember(Name = "location")]
        public Location location { get; set; }
    }

    /// <summary>
    /// Coordinates are strings, so their format and precision are whatever the caller supplies.
    /// </summary>
    [DataContract]
    public class Location
    {
        [DataMember(Name = "latitude")]
        public string latitude { get; set; }
        [DataMember(Name = "longitude")]
        public string longitude { get; set; }
    }

    /// <summary>
    /// amount is a string, not a number, so no rounding or decimal-format rules are applied before
    /// sending.
    /// </summary>
    [DataContract]
    public class Price
    {
        [DataMember(Name = "amount")]
        public string amount { get; set; }
        [DataMember(Name = "currency")]
        public string currency { get; set; }
    }

    [DataContract]
    public class Reference
    {
        [DataMember(Name = "number")]
        public string number { get; set; }
        [DataMember(Name = "description")]
        public string description { get; set; }
    }

}
