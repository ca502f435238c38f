// Stand-in for the collection web service that receives the revenue entries as XML (action 1),
// which can't be reached here. It keeps every document it accepts in its data folder.
//   dotnet CollectionStandIn.dll --data <folder> [--port 5084]
// The program posts to the address in ControleTelas (Tela 'GerarArqBDA', Indice 11), e.g.
// http://127.0.0.1:5084/arrecadacao. The data folder holds:
//   instituicoes.json   [{"instituicao": 123, "token": ".."}]: who may send (the tester's file);
//   recebidos/<n>.xml   each document accepted, in order of arrival.
// Each POST is answered with 200 and <answers><codigo>..</codigo><message>..</message></answers>:
//   0 accepted and kept; 1 not a valid <arrecadacao> document; 2 token and institution not
//   accepted; 3 the same entry was already received.
using System.Globalization;
using System.Security;
using System.Xml;

var app = StandInWeb.Build(args, "5084", out var data);
var recebidos = Path.Combine(data, "recebidos");
Directory.CreateDirectory(recebidos);
var campos = new[] { "token", "instituicao", "idExerins", "codRubrica", "vlrLancto", "dtaLancto", "codConta", "tipo", "historico" };
var gate = new object();

app.MapPost("/arrecadacao", async (HttpRequest req) =>
{
    var xml = await new StreamReader(req.Body).ReadToEndAsync();
    var doc = Ler(xml);
    if (doc == null)
        return Resposta(1, "Documento de arrecadação inválido.");
    var instituicoes = StandInWeb.ReadArray(Path.Combine(data, "instituicoes.json"));
    if (!instituicoes.Any(i => i["instituicao"]?.ToString() == doc["instituicao"] && (string)i["token"] == doc["token"]))
        return Resposta(2, "Token ou instituição não autorizados.");
    lock (gate)
    {
        foreach (var arquivo in Directory.GetFiles(recebidos, "*.xml"))
            if (campos.All(c => Ler(File.ReadAllText(arquivo))?[c] == doc[c]))
                return Resposta(3, "Lançamento já recebido (" + Path.GetFileName(arquivo) + ").");
        var nome = (Directory.GetFiles(recebidos, "*.xml").Length + 1).ToString("D6") + ".xml";
        File.WriteAllText(Path.Combine(recebidos, nome), xml);
        return Resposta(0, "Lançamento recebido (" + nome + ").");
    }
});

StandInWeb.Run(app);

// The fields of an <arrecadacao> document, or null when it is not one: a field missing, an amount
// that is not a number with a '.' decimal point, a date that is not dd/MM/yyyy, or a non-integer
// year, institution or type.
Dictionary<string, string> Ler(string xml)
{
    try
    {
        var doc = new XmlDocument { XmlResolver = null };
        doc.LoadXml(xml);
        if (doc.DocumentElement.Name != "arrecadacao")
            return null;
        var valores = new Dictionary<string, string>();
        foreach (var c in campos)
        {
            var e = doc.DocumentElement[c];
            if (e == null)
                return null;
            valores[c] = e.InnerText.Trim();
        }
        if (!decimal.TryParse(valores["vlrLancto"], NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _) ||
            !DateTime.TryParseExact(valores["dtaLancto"], "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _) ||
            !new[] { "instituicao", "idExerins", "tipo" }.All(c => int.TryParse(valores[c], out _)))
            return null;
        return valores;
    }
    catch (XmlException)
    {
        return null;
    }
}

IResult Resposta(int codigo, string mensagem) =>
    Results.Text("<answers><codigo>" + codigo + "</codigo><message>" + SecurityElement.Escape(mensagem) + "</message></answers>", "application/xml; charset=utf-8");
