// Stand-in for the field-work web API: endpoints for reading grids and single readings (actions 7, 8, 15).
// Data folder:
//   grades/<NomeArquivo>.json    a grid made available to the field (what disponibilizarcarga was sent)
//   retornos/<NomeArquivo>.json  the readings the field returned for that grid: {nomeArquivo, d01, d02, d03, d10, d08}
//   leituras.json                single readings: [{"codigoCliente":..,"mes":..,"ano":..,"d01":[{..}]}]
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public static partial class Endpoints
{
    public static void MapGrade(WebApplication app, Store store)
    {
        app.MapPost("/api/integracao/disponibilizarcarga", async (HttpRequest req) =>
        {
            if (!store.Authorized(req)) return Results.Unauthorized();
            JsonNode grade;
            try { grade = JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()); }
            catch (JsonException) { return RespostaGrade("Carga inválida.", 400); }
            var nome = ArquivoGrade((string)grade?["NomeArquivo"]);
            if (nome == "") return RespostaGrade("NomeArquivo não informado.", 400);
            store.Write(Path.Combine("grades", nome + ".json"), grade);
            return RespostaGrade("Carga " + nome + " disponibilizada.");
        });

        app.MapGet("/api/integracao/gerarArquivoRetorno", (HttpRequest req, string nomeArquivo) =>
        {
            if (!store.Authorized(req)) return Results.Unauthorized();
            var nome = ArquivoGrade(nomeArquivo);
            var retorno = store.PathOf(Path.Combine("retornos", nome + ".json"));
            // The reply is a JSON string whose text is the return file, as the real API sends it.
            if (nome != "" && File.Exists(retorno))
                return RespostaGrade(JsonNode.Parse(File.ReadAllText(retorno)).ToJsonString(SemEscapeGrade));
            // A grid the field has not returned anything for yet gives an empty return file.
            if (nome != "" && File.Exists(store.PathOf(Path.Combine("grades", nome + ".json"))))
                return RespostaGrade(new JsonObject
                {
                    ["nomeArquivo"] = nome, ["d01"] = new JsonArray(), ["d02"] = new JsonArray(),
                    ["d03"] = new JsonArray(), ["d10"] = new JsonArray(), ["d08"] = new JsonArray()
                }.ToJsonString(SemEscapeGrade));
            return RespostaGrade("Não foi encontrado o arquivo " + nomeArquivo + ".", statusCode: 404);
        });

        app.MapPost("/api/cancelamentocarga/cancelarcarga", async (HttpRequest req) =>
        {
            if (!store.Authorized(req)) return Results.Unauthorized();
            JsonNode pedido;
            try { pedido = JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()); }
            catch (JsonException) { return RespostaGrade("Pedido inválido.", 400); }
            var nome = ArquivoGrade((string)pedido?["nomeArquivoExportacao"]);
            var grade = store.PathOf(Path.Combine("grades", nome + ".json"));
            if (nome == "" || !File.Exists(grade))
                return RespostaGrade("Carga " + (string)pedido?["nomeArquivoExportacao"] + " não encontrada.", 400);
            File.Delete(grade);
            return RespostaGrade("Carga " + nome + " cancelada.");
        });

        app.MapGet("/api/integracao/consultarLeituraIndividual", (HttpRequest req, string codigoCliente, string mes, string ano) =>
        {
            if (!store.Authorized(req)) return Results.Unauthorized();
            var leitura = store.ReadArray("leituras.json").FirstOrDefault(l =>
                ((string)l["codigoCliente"])?.Trim() == codigoCliente?.Trim() && MesmoPeriodo((string)l["mes"], mes) && MesmoPeriodo((string)l["ano"], ano));
            if (leitura == null)
                return RespostaGrade("Não há leitura para o cliente " + codigoCliente + " em " + mes + "/" + ano + ".");
            return Results.Text(leitura.ToJsonString(SemEscapeGrade), "application/json");
        });
    }

    static readonly JsonSerializerOptions SemEscapeGrade = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // A JSON answer with accents left as they are (the program reads "Não" from the raw body).
    static IResult RespostaGrade(object valor, int statusCode = 200) =>
        Results.Json(valor, SemEscapeGrade, statusCode: statusCode);

    // A grid's file name as a file name of the data folder ("" when none).
    static string ArquivoGrade(string nome) => Path.GetFileName((nome ?? "").Trim());

    // Months and years compared as numbers, so "5" and "05" are the same month.
    static bool MesmoPeriodo(string a, string b) =>
        int.TryParse(a, out var x) && int.TryParse(b, out var y) ? x == y : a?.Trim() == b?.Trim();
}
