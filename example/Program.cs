// Runs a customer, a token, a charge, its capture and the lists against the gateway at the address given:
// dotnet run --project example -- http://127.0.0.1:5080
using System;
using VallaVo;
using VallaVo.Request;

// args[0] must be the gateway's base URL; when no argument is given, indexing it throws before any
// call is made.
var client = new VallaVoClient(args[0]);
var card = new Card("Ana Perez", "4111111111111111", "123", "12/30");

// Each call's result is read without looking at success, so a refusal from the gateway surfaces
// here as a failure on the member access that follows.
var customer = (await client.CreateCustomer(new CustomerRequest { name = "Ana Perez", email = "ana@example.com" })).result;
Console.WriteLine($"customer {customer.id}, card {(await client.AddCustomerCard(customer.id, card)).result.token}");

// The card is tokenized a second time: the token printed above belongs to the customer, and this
// one pays for the charge below.
string token = (await client.CreateToken(card)).result.token;
Console.WriteLine($"token {token}");

var total = new Price { amount = "100.00", currency = "MXN" };
var charge = (await client.CreateCharge(new ChargeCreateRequest { token = token, total = total,
    payment = new PaymentRequest { total = total, reference = new Reference { number = "order-1" } } })).result;
Console.WriteLine($"charge {charge.transaction}: {charge.status}, authorization {charge.authorization_code}");

// The captured amount of 100 matches the 100.00 MXN that was charged.
var captured = (await client.CaptureCharge(charge.transaction, new ChargesCaptureRequest { amount = 100, reference = "order-1" })).result;
Console.WriteLine($"capture {captured.transaction}: {captured.status}, {captured.total.amount} {captured.total.currency}");

// total counts every customer, whatever the page; limit 10 and offset 0 only select which
// customers the page holds.
Console.WriteLine($"customers: {(await client.ListCustomers(10, 0)).result.total}, charges: {(await client.ListCharges()).result.total}");
