// Stand-in for the field-work web API: endpoints for executed work orders and photos (actions 3, 13, 16, 19).
// What the field reported is kept in the data folder:
//   executadas/<ano>/<mes>/<grupo>.json   the executed work orders of that month and group: an object with
//                                         the lists ordemServico, servicosLancamentoOrdemServico, ... (any
//                                         list left out is answered empty)
//   fotos/<ano>/<mes>/<grupo>/<numeroOrdemServico>/<arquivo>   the photos taken for a work order
//   Fotos/<nome>.zip                      the zips packed by POST /api/fotos/download/ until they are deleted
// Month, year and group are matched as numbers (05 = 5, 0012 = 12).
using System.IO.Compression;
using System.Text.Json.Nodes;

public static partial class Endpoints
{
    static readonly string[] ListasExecucao =
    {
        "ordemServico", "servicosLancamentoOrdemServico", "membrosEquipeExecucao", "fraudeOrdemServico",
        "classificacaoesOrdensServico", "materiaisOrdemServico", "afericaoHidrometroTipo1", "afericaoHidrometroTipo2",
        "dadosTecnicos", "questoesVistoria", "lancamentoTipoServico",
    };

    public static void MapBusca(WebApplication app, Store store)
    {
        // Executed work orders of a month and group, or of one work order of them.
        app.MapGet("/api/integracao/{mes}/{ano}/{grupo}/{os?}", (HttpRequest req, string mes, string ano, string grupo, string os) =>
        {
            if (!store.Authorized(req))
                return Results.Unauthorized();
            var pasta = Procura(store.PathOf("executadas"), ano, mes);
            var arquivo = pasta == null ? null : Directory.GetFiles(pasta, "*.json")
                .FirstOrDefault(f => MesmoNumero(Path.GetFileNameWithoutExtension(f), grupo));
            var relatado = arquivo == null ? new JsonObject() : JsonNode.Parse(File.ReadAllText(arquivo)).AsObject();
            var resposta = new JsonObject();
            foreach (var lista in ListasExecucao)
            {
                var itens = new JsonArray();
                foreach (var item in relatado[lista]?.AsArray() ?? new JsonArray())
                    if (os == null || ((string)item?["numeroOrdemServico"])?.Trim() == os.Trim())
                        itens.Add(item.DeepClone());
                resposta[lista] = itens;
            }
            return Results.Text(resposta.ToJsonString(), "application/json");
        });

        // The photos held for a month and group (and work order, when given), "[]" when none.
        app.MapPost("/api/fotos/pesquisarfotos/", (HttpRequest req) =>
        {
            if (!store.Authorized(req))
                return Results.Unauthorized();
            var form = req.Form;
            string ano = form["anoReferencia"], mes = form["mesReferencia"], grupo = form["grupoServico"], os = form["numeroOrdemServico"];
            var fotos = new JsonArray();
            var pastaMes = Procura(store.PathOf("fotos"), ano, mes);
            var pastaGrupo = pastaMes == null ? null : Directory.GetDirectories(pastaMes)
                .FirstOrDefault(d => MesmoNumero(Path.GetFileName(d), grupo));
            if (pastaGrupo != null)
                foreach (var pastaOs in Directory.GetDirectories(pastaGrupo).Order())
                {
                    var numero = Path.GetFileName(pastaOs);
                    if (!string.IsNullOrEmpty(os) && numero != os.Trim())
                        continue;
                    foreach (var foto in Directory.GetFiles(pastaOs).Order())
                        fotos.Add(new JsonObject
                        {
                            ["anoReferencia"] = Path.GetFileName(Path.GetDirectoryName(pastaMes)),
                            ["mesReferencia"] = Path.GetFileName(pastaMes),
                            ["grupoServico"] = Path.GetFileName(pastaGrupo),
                            ["numeroOrdemServico"] = numero,
                            ["nomeArquivo"] = Path.GetFileName(foto),
                        });
                }
            return Results.Text(fotos.ToJsonString(), "application/json");
        });

        // Packs the listed photos (as pesquisarfotos gave them) into a zip; answers its name.
        app.MapPost("/api/fotos/download/", async (HttpRequest req) =>
        {
            if (!store.Authorized(req))
                return Results.Unauthorized();
            var lista = JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync())?.AsArray() ?? new JsonArray();
            var nome = Guid.NewGuid().ToString("N") + ".zip";
            Directory.CreateDirectory(store.PathOf("Fotos"));
            using (var zip = ZipFile.Open(Path.Combine(store.PathOf("Fotos"), nome), ZipArchiveMode.Create))
                foreach (var foto in lista)
                {
                    var partes = new[] { "anoReferencia", "mesReferencia", "grupoServico", "numeroOrdemServico", "nomeArquivo" }
                        .Select(c => Path.GetFileName((string)foto?[c] ?? "")).ToArray();
                    var caminho = Path.Combine(new[] { store.PathOf("fotos") }.Concat(partes).ToArray());
                    if (partes.All(p => p != "") && File.Exists(caminho))
                        zip.CreateEntryFromFile(caminho, partes[3] + "/" + partes[4]);
                }
            return Results.Json(nome);
        });

        app.MapGet("/Fotos/{zip}", (string zip) =>
        {
            var caminho = Path.Combine(store.PathOf("Fotos"), Path.GetFileName(zip));
            return File.Exists(caminho) ? Results.File(File.ReadAllBytes(caminho), "application/zip", zip) : Results.NotFound();
        });

        app.MapDelete("/api/fotos/deletararquivocompactado/{nome}", (HttpRequest req, string nome) =>
        {
            if (!store.Authorized(req))
                return Results.Unauthorized();
            var caminho = Path.Combine(store.PathOf("Fotos"), Path.GetFileName(nome) + ".zip");
            if (!File.Exists(caminho))
                return Results.NotFound();
            File.Delete(caminho);
            return Results.Ok();
        });
    }

    /// <summary>The folder raiz/&lt;ano&gt;/&lt;mes&gt;, year and month compared as numbers; null when there is none.</summary>
    static string Procura(string raiz, string ano, string mes)
    {
        var pastaAno = Directory.Exists(raiz) ? Directory.GetDirectories(raiz).FirstOrDefault(d => MesmoNumero(Path.GetFileName(d), ano)) : null;
        return pastaAno == null ? null : Directory.GetDirectories(pastaAno).FirstOrDefault(d => MesmoNumero(Path.GetFileName(d), mes));
    }

    static bool MesmoNumero(string a, string b) => (a ?? "").Trim().TrimStart('0') == (b ?? "").Trim().TrimStart('0');
}
