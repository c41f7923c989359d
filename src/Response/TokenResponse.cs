/*
 * Token response whose result holds only the token string.
 */
using System.Runtime.Serialization;

namespace VallaVo.Response
{
    [DataContract]
    public class TokenResponse : Response
    {
        [DataMember(Name = "result")]
        public TokenResult result { get; set; }
    }

    [DataContract]
    public class TokenResult
    {
        [DataMember(Name = "token")]
        public string token { get; set; }
    }
}
