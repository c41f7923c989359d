/*
 * Customer body with name and email, serialized under their property names.
 */
using System.Runtime.Serialization;

namespace VallaVo.Request
{
    [DataContract]
    public class CustomerRequest
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string email { get; set; }
    }
}
