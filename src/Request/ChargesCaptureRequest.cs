/*
 * Holds a float amount and a reference string, each tied to a same-named key.
 */
using System.Runtime.Serialization;

namespace VallaVo.Request
{
    public class ChargesCaptureRequest
    {
        [DataMember(Name = "amount")]
        public float amount { get; set; }
	[DataMember(Name = "reference")]
        public string reference { get; set; }
    }
}
