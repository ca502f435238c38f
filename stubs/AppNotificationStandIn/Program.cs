// Stand-in for the app-notification service (the client-id lookup, the notification posts of the
// utility's app and of the IAGUAS app, and the message status list), which can't be reached here.
// It answers the calls action 6 makes, from what it keeps in its data folder.
//   dotnet AppNotificationStandIn.dll --data <folder> [--port 5083]
// The data folder holds:
//   clientes.json   [{"codclientelink":"123","id":"42"}]: the client codes the service knows (the tester puts it)
//   mensagens.json  the messages posted for the app, per client id (CidadeID); a tester may fill in
//                   DataHoraRecebimento / DataHoraLeitura to mark a message received / read on the phone
//   iaguas.json     the messages posted for the IAGUAS app
// Endpoints (their addresses are given to the program in args[10]; the status one by the
// NotifAppStatusUrl setting):
//   GET  /cliente?codclientelink=C          {"id":"<client id>"}, "0" for an unknown code
//   POST /mensagens                         {"data":[{"Mensagem","Ligacao"}],"CidadeID":N}, 202
//   POST /iaguas/mensagens                  {"id","titulo","corpo","tipo","codigoUsuarios":[..]}, 200
//   GET  /suporteTorvaDex/Rest/listMsmApp.php?codclientelink=C   the status of each app message of that client
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

var app = StandInWeb.Build(args, "5083", out var data);
var gate = new object();
var json = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

app.MapGet("/cliente", (string codclientelink) => Results.Json(new { id = IdCliente(codclientelink) ?? "0" }));

app.MapPost("/mensagens", async (HttpRequest req) =>
{
    var body = await Body(req);
    if (body?["data"] is not JsonArray lista || body["CidadeID"] == null)
        return Results.BadRequest();
    lock (gate)
    {
        var mensagens = ReadArray("mensagens.json");
        foreach (var item in lista)
            mensagens.Add(new JsonObject
            {
                ["CidadeID"] = body["CidadeID"].ToString(),
                ["Ligacao"] = (string)item["Ligacao"],
                ["Mensagem"] = (string)item["Mensagem"],
                ["DataHoraEnvio"] = Agora(),
                ["DataHoraRecebimento"] = null,
                ["DataHoraLeitura"] = null
            });
        Write("mensagens.json", mensagens);
    }
    return Results.Accepted();
});

app.MapPost("/iaguas/mensagens", async (HttpRequest req) =>
{
    var body = await Body(req);
    if (body?["id"] == null || body["corpo"] == null || body["codigoUsuarios"] is not JsonArray)
        return Results.BadRequest();
    lock (gate)
    {
        var mensagens = ReadArray("iaguas.json");
        body["DataHoraEnvio"] = Agora();
        mensagens.Add(body);
        Write("iaguas.json", mensagens);
    }
    return Results.Ok(new { id = body["id"].ToString() });
});

app.MapGet("/suporteTorvaDex/Rest/listMsmApp.php", (string codclientelink) =>
{
    var id = IdCliente(codclientelink);
    var lista = new JsonArray();
    lock (gate)
        foreach (var m in ReadArray("mensagens.json").Where(m => id != null && (string)m["CidadeID"] == id))
            lista.Add(new JsonObject
            {
                ["Cod_ligacao"] = (string)m["Ligacao"],
                ["Mensagem"] = (string)m["Mensagem"],
                ["DataHoraEnvio"] = (string)m["DataHoraEnvio"],
                ["DataHoraRecebimento"] = (string)m["DataHoraRecebimento"],
                ["DataHoraLeitura"] = (string)m["DataHoraLeitura"],
                ["Status"] = m["DataHoraLeitura"] != null ? "Lida" : m["DataHoraRecebimento"] != null ? "Recebida" : "Enviada"
            });
    // The service answers "no records" with one entry whose fields are all null.
    if (lista.Count == 0)
        lista.Add(new JsonObject { ["Cod_ligacao"] = null, ["Mensagem"] = null, ["DataHoraEnvio"] = null, ["DataHoraRecebimento"] = null, ["DataHoraLeitura"] = null, ["Status"] = null });
    return Results.Text(lista.ToJsonString(json), "application/json");
});

StandInWeb.Run(app);

// The app's client id of a client code, or null when the service does not know the code.
string IdCliente(string codigo) =>
    ReadArray("clientes.json").Where(c => (string)c["codclientelink"] == codigo).Select(c => c["id"].ToString()).FirstOrDefault();

async Task<JsonNode> Body(HttpRequest req)
{
    try { return JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()); }
    catch (JsonException) { return null; }
}

string Agora() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

JsonArray ReadArray(string name) => StandInWeb.ReadArray(Path.Combine(data, name));

void Write(string name, JsonNode node) =>
    File.WriteAllText(Path.Combine(data, name), node.ToJsonString(json));
