// Stand-in for the field-work web API (the field app's integration API), which can't be reached
// here. It answers the calls the program makes, from what it keeps in its data folder.
//   dotnet FieldApiStandIn.dll --data <folder> [--port 5080]
// The data folder holds usuarios.json ([{"username":..,"password":..}]), versao.json (the
// /api/versao answer) and whatever each group of endpoints keeps (see Busca.cs, Os.cs, Grade.cs).
using System.Text.Json;
using System.Text.Json.Nodes;

var app = StandInWeb.Build(args, "5080", out var data);
var store = new Store(data);

app.MapPost("/api/seguranca/token", (HttpRequest req) =>
{
    var form = req.Form;
    var usuarios = store.ReadArray("usuarios.json");
    if (form["grant_type"] != "password" ||
        !usuarios.Any(u => (string)u["username"] == form["username"] && (string)u["password"] == form["password"]))
        return Results.Json(new { error = "invalid_grant", error_description = "O nome de usuário ou a senha está incorreto." }, statusCode: 400);
    var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=');
    File.AppendAllLines(store.PathOf("tokens.txt"), new[] { token });
    return Results.Json(new { access_token = token, token_type = "bearer", expires_in = "86399", error_description = (string)null });
});

app.MapGet("/api/versao", () => Results.Text(File.ReadAllText(store.PathOf("versao.json")), "application/json"));

Endpoints.MapBusca(app, store);
Endpoints.MapOs(app, store);
Endpoints.MapGrade(app, store);

StandInWeb.Run(app);

/// <summary>The data folder: files the tester or the tests put there, and what the API keeps.</summary>
public class Store(string folder)
{
    public string Folder => folder;

    public string PathOf(string name) => Path.Combine(folder, name);

    public JsonArray ReadArray(string name) => StandInWeb.ReadArray(PathOf(name));

    public void Write(string name, JsonNode node)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(PathOf(name)));
        File.WriteAllText(PathOf(name), node.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
    }

    /// <summary>True when the request carries "Authorization: Bearer &lt;a token this API gave&gt;".</summary>
    public bool Authorized(HttpRequest req)
    {
        var auth = req.Headers.Authorization.ToString();
        return auth.StartsWith("Bearer ") && File.Exists(PathOf("tokens.txt")) &&
               File.ReadLines(PathOf("tokens.txt")).Contains(auth.Substring(7).Trim());
    }
}
