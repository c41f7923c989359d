/*
 * Describes how a payment is split: an affiliated user plus a list of users, each paired with a
 * decimal fee.
 */
using System.Runtime.Serialization;

namespace VallaVo.Request
{
    [DataContract]
    public class Disperse
    {
        [DataMember]
        public string user_affiliated { get; set; }
        [DataMember]
        public DisperseUser[] users { get; set; }
    }

    [DataContract]
    public class DisperseUser
    {
        [DataMember]
        public string user { get; set; }
        [DataMember]
        public decimal fee { get; set; }
    }
}
