/*
 * Data contract for a payment card, serialized as JSON with snake_case keys that match the
 * property names; both request and response types reuse it.
 */
using System.Runtime.Serialization;

namespace VallaVo.Request
{
    [DataContract]
    public class Card
    {
        public Card()
        {

        }

        /// <summary>
        /// Sets only four of the nine members; type, raw, exp_month, exp_year and label stay null
        /// unless they are assigned afterwards.
        /// </summary>
        public Card(string holder_name, string number, string cvv, string expiration)
        {
            this.holder_name = holder_name;
            this.number = number;
            this.cvv = cvv;
            this.expiration = expiration;
        }
        [DataMember(Name = "holder_name")]
        public string holder_name { get; set; }
        [DataMember(Name = "type")]
        public string type { get; set; }
        [DataMember(Name = "number")]
        public string number { get; set; }
        [DataMember(Name = "raw")]
        public string raw { get; set; }
        [DataMember(Name = "expiration")]
        public string expiration { get; set; }
        [DataMember(Name = "exp_month")]
        public string exp_month { get; set; }
        [DataMember(Name = "exp_year")]
        public string exp_year { get; set; }
        [DataMember(Name = "cvv")]
        public string cvv { get; set; }
        [DataMember(Name = "label")]
        public string label { get; set; }
    }
}
