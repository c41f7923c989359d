/*
 * Customer response contracts, all extending Response. They wrap a single Customer, a paged
 * CustomerResult or a single CustomerCard. A Customer carries its own list of CustomerCard
 * entries, so one request can return the customer together with its saved cards.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VallaVo.Response
{
    [DataContract]
    public class CustomerResponse : Response
    {
        [DataMember(Name = "result")]
        public Customer result { get; set; }
    }

    [DataContract]
    public class CustomerListResponse : Response
    {
        [DataMember(Name = "result")]
        public CustomerResult result { get; set; }
    }

    [DataContract]
    public class CustomerCardResponse : Response
    {
        [DataMember(Name = "result")]
        public CustomerCard result { get; set; }
    }


    /// <summary>
    /// total, limit and offset are returned as plain ints; the client itself does no paging
    /// arithmetic with them.
    /// </summary>
    [DataContract]
    public class CustomerResult
    {
        [DataMember(Name = "total")]
        public int total { get; set; }
        [DataMember(Name = "limit")]
        public int limit { get; set; }
        [DataMember(Name = "offset")]
        public int offset { get; set; }
        [DataMember(Name = "customers")]
        public List<Customer> customers { get; set; }
    }

    [DataContract]
    public class Customer
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
        [DataMember(Name = "name")]
        public string name { get; set; }
        [DataMember(Name = "email")]
        public string email { get; set; }
        [DataMember(Name = "active")]
        public bool active { get; set; }
        /// <summary>
        /// The JSON key date_create maps to dateCreate and is kept as a raw string.
        /// </summary>
        [DataMember(Name = "date_create")]
        public string dateCreate { get; set; }
        /// <summary>
        /// With no Name given, the key is the property name "cards"; it is null when the key is
        /// absent.
        /// </summary>
        [DataMember]
        public List<CustomerCard> cards { get; set; }
    }

    /// <summary>
    /// Saved card as returned by the service, with a token in place of the card's cvv.
    /// </summary>
    [DataContract]
    public class CustomerCard
    {
        [DataMember]
        public string token { get; set; }
        [DataMember]
        public string holder_name { get; set; }
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public string number { get; set; }
        [DataMember]
        public string expiration { get; set; }
        [DataMember]
        public string country_code { get; set; }
        [DataMember]
        public string bank_name { get; set; }
        [DataMember]
        public string funding { get; set; }
    }



}
