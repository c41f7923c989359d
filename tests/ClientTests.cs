using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VallaVo.Request;
using VallaVo.Util;
using Xunit;

namespace VallaVo.Tests
{
    // Starts the stand-in gateway of stubs/ on a free loopback port, as its command line would.
    public class GatewayFixture
    {
        public readonly VallaVoClient Client;

        public GatewayFixture()
        {
            // Binding to port 0 lets the operating system choose a free port; the listener is
            // stopped again so that the gateway can bind to that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The assembly's entry point gets the URL as its args array, as a command line would.
            // app.Run blocks, so it needs its own thread, and IsBackground keeps that thread from
            // holding the test process open after the tests finish.
            new Thread(() => typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "http://127.0.0.1:" + port } })) { IsBackground = true }.Start();
            // This polls until a connection succeeds. The filter catches up to 100 refusals, 100
            // ms apart (about 10 s); the 101st escapes and fails the fixture's construction.
            for (int tries = 0; ; tries++)
            {
                try { new TcpClient("127.0.0.1", port).Dispose(); break; }
                catch (SocketException) when (tries < 100) { Thread.Sleep(100); }
            }
            Client = new VallaVoClient("http://127.0.0.1:" + port);
        }
    }

    public class ClientTests : IClassFixture<GatewayFixture>
    {
        private readonly VallaVoClient _client;
        private readonly Card _card = new Card("Ana Perez", "4111111111111111", "123", "12/30");

        public ClientTests(GatewayFixture gateway)
        {
            _client = gateway.Client;
        }

        [Fact]
        public async Task TokenizesACard()
        {
            var response = await _client.CreateToken(_card);

            Assert.True(response.success);
            Assert.StartsWith("tok_", response.result.token);
        }

        [Fact]
        public async Task RefusalComesBackAsTheResponse()
        {
            // The refusal arrives as a normal CustomerCardResponse with success false, not as an
            // exception, because Send reads the body whatever the HTTP status.
            var response = await _client.AddCustomerCard("cus_unknown", _card);

            Assert.False(response.success);
            Assert.Equal("customer_not_found", response.error.code);
            Assert.NotEmpty(response.error.message);
        }

        [Fact]
        public async Task CreatesACustomer()
        {
            var response = await _client.CreateCustomer(new CustomerRequest { name = "Ana", email = "ana@example.com" });

            Assert.True(response.success);
            Assert.NotEmpty(response.result.id);
            Assert.Equal("ana@example.com", response.result.email);
        }

        [Fact]
        public async Task AddsACardThatTheCustomerListShows()
        {
            var customer = (await _client.CreateCustomer(new CustomerRequest { name = "Luis" })).result;
            var card = await _client.AddCustomerCard(customer.id, _card);
            Assert.True(card.success);

            // The first call only learns the count. Customers are appended in creation order, so
            // with total 3 the page at offset 2 and limit 1 holds only the third, the one just
            // created.
            int total = (await _client.ListCustomers(1, 0)).result.total;
            var page = (await _client.ListCustomers(1, total - 1)).result;

            Assert.Equal(total - 1, page.offset);
            Assert.Equal(customer.id, Assert.Single(page.customers).id);
            Assert.Equal(card.result.token, Assert.Single(page.customers[0].cards).token);
        }

        [Fact]
        public async Task ChargesATokenCapturesItAndListsIt()
        {
            string token = (await _client.CreateToken(_card)).result.token;
            var total = new Price { amount = "100.00", currency = "MXN" };

            var charge = await _client.CreateCharge(new ChargeCreateRequest { token = token, total = total,
                payment = new PaymentRequest { total = total, reference = new Reference { number = "order-1" } } });
            Assert.True(charge.success);
            Assert.Equal("authorized", charge.result.status);
            Assert.Equal("order-1", charge.result.reference.number);

            // A float of 80.5 is expected back as the two-decimal string "80.50".
            var captured = await _client.CaptureCharge(charge.result.transaction, new ChargesCaptureRequest { amount = 80.5f, reference = "order-1b" });
            Assert.Equal("captured", captured.result.status);
            Assert.Equal("80.50", captured.result.total.amount);

            var list = (await _client.ListCharges()).result;
            // The list is not paged, so its total has to equal the number of operations it
            // returns.
            Assert.Equal(list.total, list.operations.Count);
            Assert.Equal("captured", list.operations.Single(o => o.transaction == charge.result.transaction).status);
        }

        [Fact]
        public async Task ChargesAGivenCardButNotAnUnknownToken()
        {
            var byCard = await _client.CreateCharge(new ChargeCreateRequest { card = _card });
            var byUnknownToken = await _client.CreateCharge(new ChargeCreateRequest { token = "tok_unknown" });

            // Only the last four digits of 4111111111111111 survive; the rest are replaced by
            // twelve asterisks.
            Assert.Equal("************1111", byCard.result.card.number);
            Assert.Equal("token_not_found", byUnknownToken.error.code);
        }

        [Fact]
        public async Task PaysWithACardWhoseTokenTheGatewayKeeps()
        {
            var payment = await _client.PayWithCard(_card, "{\"order\":\"7\"}");

            Assert.True(payment.success);
            Assert.NotEmpty(payment.result.operation.transaction);
            // A charge with the token from the payment succeeds only if the gateway kept that
            // token.
            Assert.True((await _client.CreateCharge(new ChargeCreateRequest { token = payment.result.token })).success);
        }

        [Fact]
        public void AesOutputDecryptsBackWithItsKey()
        {
            var crypto = new CryptoService();
            string key = crypto.getRandomKey();

            byte[] cipher = Convert.FromBase64String(crypto.AESEncryption("{\"number\":\"4111\"}", key));
            var aes = Aes.Create();
            // The key's UTF-8 bytes serve as the AES key, and Aes.Key accepts only 16, 24 or 32
            // bytes, so this also requires getRandomKey to return a string of one of those encoded
            // lengths.
            aes.Key = Encoding.UTF8.GetBytes(key);

            // The test expects ECB mode with PKCS7 padding, with no IV; any other mode or padding
            // would fail to round-trip.
            Assert.Equal("{\"number\":\"4111\"}", Encoding.UTF8.GetString(aes.DecryptEcb(cipher, PaddingMode.PKCS7)));
        }

        [Fact]
        public void RsaOutputIsOne512ByteBlock()
        {
            var crypto = new CryptoService();

            // 512 bytes is the ciphertext length for a 4096-bit RSA modulus, whatever the length
            // of the plaintext key.
            Assert.Equal(512, Convert.FromBase64String(crypto.RsaEncryptWithPublic(crypto.getRandomKey())).Length);
        }
    }
}
