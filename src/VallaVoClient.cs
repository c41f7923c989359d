/*
 * Wraps a card-payment gateway's JSON endpoints: each public method builds a path relative to the
 * base URL and a body, then hands them to Send, which sends the request and deserializes the
 * answer into that method's response type. Calls that carry a card (tokens, customer cards,
 * payments) never send it as plain JSON; Encrypt first fills a TokenRequest-derived body with the
 * encrypted card and its encrypted key. One static HttpClient serves every instance, while each
 * instance keeps its own base URL. Both directions use DataContractJsonSerializer, so names on the
 * wire follow the data contracts of the request and response types.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using VallaVo.Request;
using VallaVo.Response;
using VallaVo.Util;

namespace VallaVo
{
    public class VallaVoClient
    {
        private static readonly HttpClient _http = new HttpClient();
        private readonly string _baseUrl;

        public VallaVoClient(string baseUrl)
        {
            _baseUrl = baseUrl.TrimEnd('/') + "/";
        }

        public Task<TokenResponse> CreateToken(Card card)
        {
            return Send<TokenResponse>(HttpMethod.Post, "tokens", Encrypt(card, new TokenRequest()));
        }

        public Task<CustomerResponse> CreateCustomer(CustomerRequest customer)
        {
            return Send<CustomerResponse>(HttpMethod.Post, "customers", customer);
        }

        public Task<CustomerListResponse> ListCustomers(int limit, int offset)
        {
            // Both values are ints, so they need no escaping in the query string; a null body
            // makes Send attach no content to the GET.
            return Send<CustomerListResponse>(HttpMethod.Get, "customers?limit=" + limit + "&offset=" + offset, null);
        }

        public Task<CustomerCardResponse> AddCustomerCard(string customerId, Card card)
        {
            // Escaping keeps an id holding '/' or '?' inside its own path segment: "a/b" becomes
            // "a%2Fb" instead of adding a segment.
            return Send<CustomerCardResponse>(HttpMethod.Post, "customers/" + Uri.EscapeDataString(customerId) + "/cards", Encrypt(card, new TokenRequest()));
        }

        public Task<ChargesResponse> CreateCharge(ChargeCreateRequest charge)
        {
            return Send<ChargesResponse>(HttpMethod.Post, "charges", charge);
        }

        public Task<ChargesResponse> CaptureCharge(string transaction, ChargesCaptureRequest capture)
        {
            return Send<ChargesResponse>(HttpMethod.Post, "charges/" + Uri.EscapeDataString(transaction) + "/capture", capture);
        }

        public Task<ChargesListResponse> ListCharges()
        {
            return Send<ChargesListResponse>(HttpMethod.Get, "charges", null);
        }

        public Task<PaymentCardRresponse> PayWithCard(Card card, string metadata)
        {
            return Send<PaymentCardRresponse>(HttpMethod.Post, "payments", Encrypt(card, new PaymentCardRequest { metadata = metadata }));
        }

        // The card's JSON goes AES-encrypted under a random key into data, and that key RSA-encrypted into key.
        private static T Encrypt<T>(Card card, T request) where T : TokenRequest
        {
            CryptoService crypto = new CryptoService();
            // A fresh key is drawn on every call, so the same card gives different data and key
            // each time it is sent.
            string aesKey = crypto.getRandomKey();
            request.data = crypto.AESEncryption(ToJson(card), aesKey);
            request.key = crypto.RsaEncryptWithPublic(aesKey);
            return request;
        }

        // The gateway's answer is read whatever the HTTP status: a refusal carries success false and its error.
        private async Task<T> Send<T>(HttpMethod method, string path, object body)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, _baseUrl + path))
            {
                if (body != null)
                    request.Content = new StringContent(ToJson(body), Encoding.UTF8, "application/json");
                using (HttpResponseMessage response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    // A body that is not JSON of T's shape, such as an HTML error page, makes
                    // ReadObject throw rather than return a failed response.
                    Stream json = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
                    return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(json);
                }
            }
        }

        private static string ToJson(object value)
        {
            using (MemoryStream json = new MemoryStream())
            {
                // The serializer is built from the runtime type, not the declared object type, so
                // a PaymentCardRequest passed through Encrypt also writes its metadata along with
                // data and key.
                new DataContractJsonSerializer(value.GetType()).WriteObject(json, value);
                return Encoding.UTF8.GetString(json.ToArray());
            }
        }
    }
}
