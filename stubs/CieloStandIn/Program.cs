// Stand-in for the card-payment order API (Cielo LIO Order Manager), which can't be reached here.
// It answers the calls that finalizing an order makes (action 4), from what its data folder holds.
//   dotnet CieloStandIn.dll --data <folder> [--port 5082]
// The data folder holds:
//   settings.json       {"client-id": .., "access-token": .., "merchant-id": ..}: the credentials
//                       every request must carry in those headers (otherwise 401);
//   orders/<id>.json    one order the API holds, e.g. {"id": "<id>", "number": .., "reference": ..,
//                       "status": "ENTERED", "items": [..], "notes": .., "price": ..}.
// The card machine that pays an order is a device: the tester stands in for it by setting the
// order's "status" to "PAID" in its file.
using System.Text.Json;
using System.Text.Json.Nodes;

var app = StandInWeb.Build(args, "5082", out var data);
Directory.CreateDirectory(Path.Combine(data, "orders"));

// The order, with its status.
app.MapGet("/orders/{id}", (string id, HttpRequest req) =>
{
    if (!Authorized(req))
        return Results.Json(new { code = 401, message = "Unauthorized" }, statusCode: 401);
    var order = ReadOrder(id);
    return order == null
        ? Results.Json(new { code = 404, message = "Order not found" }, statusCode: 404)
        : Results.Text(order.ToJsonString(), "application/json");
});

// operation=CLOSE closes the order: 200 with an empty body.
app.MapPut("/orders/{id}", (string id, string operation, HttpRequest req) =>
{
    if (!Authorized(req))
        return Results.Json(new { code = 401, message = "Unauthorized" }, statusCode: 401);
    var order = ReadOrder(id);
    if (order == null)
        return Results.Json(new { code = 404, message = "Order not found" }, statusCode: 404);
    if (operation != "CLOSE")
        return Results.Json(new { code = 400, message = "Invalid operation" }, statusCode: 400);
    order["status"] = "CLOSED";
    order["updated_at"] = DateTime.Now.ToString("s");
    File.WriteAllText(OrderPath(id), order.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
    return Results.Ok();
});

StandInWeb.Run(app);

string OrderPath(string id) => Path.Combine(data, "orders", id + ".json");

JsonNode ReadOrder(string id) =>
    id.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && !id.StartsWith(".") && File.Exists(OrderPath(id))
        ? JsonNode.Parse(File.ReadAllText(OrderPath(id)))
        : null;

bool Authorized(HttpRequest req)
{
    var file = Path.Combine(data, "settings.json");
    if (!File.Exists(file))
        return false;
    var settings = JsonNode.Parse(File.ReadAllText(file));
    return new[] { "client-id", "access-token", "merchant-id" }.All(h =>
        settings[h] != null && req.Headers[h].ToString() == (string)settings[h]);
}
