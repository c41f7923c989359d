// Stand-in for the card-payment gateway, which can't be had here: a small in-memory web program that answers the
// client's calls on the loopback address given on its command line, e.g. http://127.0.0.1:5080. It can't decrypt
// cards (only the gateway holds the RSA private key), so it checks what it can of `key` and `data`.
using System.Globalization;
using System.Runtime.Serialization.Json;
using VallaVo.Request;
using VallaVo.Response;

// Keeps tokens, customers and operations in process memory, shared by every route and touched only
// inside Handle's lock, so answers are built one at a time. The token, customer-card and payment
// routes issue the tokens that a charge without card details must present. Charges and payments
// each record an operation, which the capture route later finds by transaction and rewrites, and
// the charge list returns all of them. Nothing is kept once the program stops.
var gate = new object();
var tokens = new HashSet<string>();
var customers = new List<Customer>();
var charges = new List<Operation>();
var app = WebApplication.Create();

app.MapPost("/tokens", Handle<TokenRequest>((request, _) =>
    BadCard(request) ?? new TokenResponse { success = true, result = new TokenResult { token = NewToken() } }));

app.MapPost("/customers", Handle<CustomerRequest>((request, _) =>
{
    var customer = new Customer { id = "cus_" + NewId(), name = request.name, email = request.email, active = true,
        dateCreate = DateTime.UtcNow.ToString("s"), cards = new List<CustomerCard>() };
    customers.Add(customer);
    return new CustomerResponse { success = true, result = customer };
}));

app.MapGet("/customers", Handle<object>((_, http) =>
{
    int limit = int.Parse(http.Request.Query["limit"]), offset = int.Parse(http.Request.Query["offset"]);
    return new CustomerListResponse { success = true, result = new CustomerResult { total = customers.Count,
        limit = limit, offset = offset, customers = customers.Skip(offset).Take(limit).ToList() } };
}));

app.MapPost("/customers/{id}/cards", Handle<TokenRequest>((request, http) =>
{
    var customer = customers.Find(c => c.id == (string)http.Request.RouteValues["id"]);
    if (customer == null)
        return Refuse("customer_not_found", "No customer has that id.");
    if (BadCard(request) is Response bad)
        return bad;
    var card = new CustomerCard { token = NewToken() };
    customer.cards.Add(card);
    return new CustomerCardResponse { success = true, result = card };
}));

app.MapPost("/charges", Handle<ChargeCreateRequest>((request, _) =>
{
    if (request.card == null && !tokens.Contains(request.token ?? ""))
        return Refuse("token_not_found", "No card has that token.");
    var operation = NewOperation("charge", "authorized");
    operation.total = request.total ?? request.payment?.total;
    operation.reference = request.payment?.reference;
    if (request.card?.number is string number)
        operation.card = new Card { holder_name = request.card.holder_name, number = "************" + number[^Math.Min(4, number.Length)..] };
    return new ChargesResponse { success = true, result = operation };
}));

app.MapPost("/charges/{transaction}/capture", Handle<ChargesCaptureRequest>((request, http) =>
{
    var operation = charges.Find(o => o.transaction == (string)http.Request.RouteValues["transaction"]);
    if (operation == null)
        return Refuse("transaction_not_found", "No charge has that transaction.");
    operation.status = "captured";
    operation.total = new Price { amount = request.amount.ToString("0.00", CultureInfo.InvariantCulture), currency = operation.total?.currency };
    operation.reference = new Reference { number = request.reference, description = operation.reference?.description };
    return new ChargesResponse { success = true, result = operation };
}));

app.MapGet("/charges", Handle<object>((_, _) =>
    new ChargesListResponse { success = true, result = new ChargesResult { total = charges.Count, operations = charges } }));

app.MapPost("/payments", Handle<PaymentCardRequest>((request, _) =>
    BadCard(request) ?? new PaymentCardRresponse { success = true,
        result = new PaymentCardResult { operation = NewOperation("payment", "paid"), token = NewToken() } }));

app.Run(args[0]);

string NewId() => Guid.NewGuid().ToString("N");

string NewToken()
{
    var token = "tok_" + NewId();
    tokens.Add(token);
    return token;
}

Operation NewOperation(string type, string status)
{
    var operation = new Operation { transaction = "tr_" + NewId(), timestamp = DateTime.UtcNow.ToString("s"), type = type,
        status = status, payment_method = "card", authorization_code = Random.Shared.Next(1000000).ToString("D6") };
    charges.Add(operation);
    return operation;
}

// key must be base64 of one 512-byte RSA block, data base64 of whole 16-byte AES blocks.
Response BadCard(TokenRequest request) =>
    Base64(request.key)?.Length == 512 && Base64(request.data) is byte[] data && data.Length > 0 && data.Length % 16 == 0
        ? null : Refuse("invalid_encryption", "The card's key or data is not encrypted as the gateway expects.");

byte[] Base64(string text)
{
    try { return Convert.FromBase64String(text ?? ""); }
    catch (FormatException) { return null; }
}

Response Refuse(string code, string message) => new Response { success = false, error = new Error { code = code, message = message } };

// Reads the body and writes the answer with the names of the [DataMember] attributes; a refusal goes back as 400.
RequestDelegate Handle<T>(Func<T, HttpContext, Response> answer) => async http =>
{
    var body = new MemoryStream();
    await http.Request.Body.CopyToAsync(body);
    body.Position = 0;
    var request = body.Length == 0 ? default : (T)new DataContractJsonSerializer(typeof(T)).ReadObject(body);
    var json = new MemoryStream();
    lock (gate)
    {
        var response = answer(request, http);
        new DataContractJsonSerializer(response.GetType()).WriteObject(json, response);
        http.Response.StatusCode = response.success ? 200 : 400;
    }
    http.Response.ContentType = "application/json";
    await http.Response.Body.WriteAsync(json.ToArray());
};
