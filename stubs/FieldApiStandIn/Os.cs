// Stand-in for the field-work web API: endpoints for work orders sent, cancelled and closed (actions 10, 11, 12, 20).
// The orders it holds are in ordens.json of the data folder: [{"numeroOrdemServico": "00012320245",
// "grupo": "2406", "situacao": "disponivel" | "cancelada" | "baixada", "arquivo": "arquivos/..json"}];
// each file (Registro_OS) it is sent is kept whole in arquivos/. A tester may put orders there by hand.
using System.Text.Json;
using System.Text.Json.Nodes;

public static partial class Endpoints
{
    static readonly object ordensLock = new();

    public static void MapOs(WebApplication app, Store store)
    {
        // Receives a work-order file: every order of its a10 records becomes available in the group
        // named by the file (nomeArquivo is the group twice, then ".REM").
        app.MapPost("/api/integracao/disponibilizardadosordemservicomgf", async (HttpRequest req) =>
        {
            if (!store.Authorized(req))
                return Results.Unauthorized();
            JsonNode arquivo = null;
            try { arquivo = await JsonNode.ParseAsync(req.Body); } catch (JsonException) { }
            var numeros = (arquivo?["a10"] as JsonArray ?? new JsonArray())
                .Select(r => r?["numeroOrdemServico"]?.ToString()).Where(n => !string.IsNullOrEmpty(n)).ToList();
            if (numeros.Count == 0)
                return RespostaOs("Problemas ao importar os dados do arquivo. Descrição: O arquivo não contém ordens de serviço.", 400);
            var nomeArquivo = arquivo["nomeArquivo"]?.ToString() ?? "";
            var grupo = nomeArquivo.Replace(".REM", "");
            grupo = grupo.Substring(0, grupo.Length / 2);
            lock (ordensLock)
            {
                var ordens = store.ReadArray("ordens.json");
                var existentes = numeros.Where(n => ordens.Any(o => o["numeroOrdemServico"]?.ToString() == n)).ToList();
                if (existentes.Count > 0)
                    return RespostaOs("Problemas ao importar os dados do arquivo. Descrição: As ordens de serviços " + string.Join(", ", existentes) +
                                 " existem na base de dados e não podem ser exportadas novamente.", 400);
                var nome = "arquivos/" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".json";
                store.Write(nome, arquivo);
                foreach (var n in numeros)
                    ordens.Add(new JsonObject { ["numeroOrdemServico"] = n, ["grupo"] = grupo, ["situacao"] = "disponivel", ["arquivo"] = nome });
                store.Write("ordens.json", ordens);
            }
            return RespostaOs("Exportação realizada com sucesso.", 200);
        });

        app.MapPost("/api/integracao/realizarcancelamentoordemservico/", async (HttpRequest req) =>
        {
            if (!store.Authorized(req))
                return Results.Unauthorized();
            var pedido = await JsonNode.ParseAsync(req.Body);
            return NaOrdem(store, pedido, (ordem, numero, referencia) =>
            {
                if (ordem["situacao"]?.ToString() == "cancelada")
                    return ("A ordem de serviço " + numero + " " + referencia + " já está cancelada.", 400);
                ordem["situacao"] = "cancelada";
                return ("A ordem de serviço " + numero + " foi cancelada com sucesso.", 200);
            });
        });

        app.MapPost("/api/integracao/realizarbaixaordemservico/", async (HttpRequest req) =>
        {
            if (!store.Authorized(req))
                return Results.Unauthorized();
            var pedido = await JsonNode.ParseAsync(req.Body);
            return NaOrdem(store, pedido, (ordem, numero, referencia) =>
            {
                if (ordem["situacao"]?.ToString() == "cancelada")
                    return ("A ordem de serviço " + numero + " " + referencia + " já está cancelada.", 400);
                ordem["situacao"] = "baixada";
                return ("Ordem de serviço " + numero + " baixada com sucesso.", 200);
            });
        });
    }

    /// <summary>Finds the order of a cancel/close request ({anoReferencia, mesReferencia, grupoServico,
    /// numeroOrdemServico}) in its group, lets acao change it, and saves ordens.json.</summary>
    static IResult NaOrdem(Store store, JsonNode pedido, Func<JsonNode, string, string, (string texto, int status)> acao)
    {
        var numero = pedido?["numeroOrdemServico"]?.ToString();
        var grupo = pedido?["grupoServico"]?.ToString();
        var referencia = "(" + ((int?)pedido?["mesReferencia"] ?? 0).ToString("00") + "/" + pedido?["anoReferencia"] + " - " + grupo + ")";
        lock (ordensLock)
        {
            var ordens = store.ReadArray("ordens.json");
            var ordem = ordens.FirstOrDefault(o => o["numeroOrdemServico"]?.ToString() == numero && o["grupo"]?.ToString() == grupo);
            if (ordem == null)
                return RespostaOs("A ordem de serviço " + numero + " " + referencia + " não existe no sistema.", 400);
            var (texto, status) = acao(ordem, numero, referencia);
            store.Write("ordens.json", ordens);
            return RespostaOs(texto, status);
        }
    }

    /// <summary>The API answers a JSON string, UTF-8, accents not escaped.</summary>
    static IResult RespostaOs(string texto, int status) =>
        Results.Text("\"" + texto + "\"", "application/json; charset=utf-8", System.Text.Encoding.UTF8, status);
}
