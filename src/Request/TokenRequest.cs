/*
 * Token request holding a key and a data string; PaymentCardRequest adds a metadata string on top
 * of them.
 */
using System.Runtime.Serialization;


namespace VallaVo.Request
{
    [DataContract]
    public class TokenRequest
    {
        [DataMember(Name = "key")]
        public string key { get; set; }
        [DataMember(Name = "data")]
        public string data { get; set; }
    }

    [DataContract]
    public class PaymentCardRequest : TokenRequest
    {
        [DataMember(Name = "metadata")]
        public string metadata { get; set; }
    }
}
