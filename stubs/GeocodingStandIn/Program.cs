// Stand-in for the geocoding web service (Google Geocoding API, XML output), which can't be reached
// here. GET /maps/api/geocode/xml?address=..&key=.. answers the coordinates of the address when the
// data folder's enderecos.json holds it, and ZERO_RESULTS otherwise:
//   [{"endereco": "RUA DAS FLORES, 120 CENTRO 13560000", "lat": -22.0175, "lng": -47.8908}]
// Addresses are compared on their letters and digits only, without case (the program sends them
// with spaces, commas and "+" as it builds them).
//   dotnet GeocodingStandIn.dll --data <folder> [--port 5081]
using System.Globalization;
using System.Security;

var app = StandInWeb.Build(args, "5081", out var data);

app.MapGet("/maps/api/geocode/xml", (string address, string key) =>
{
    if (string.IsNullOrWhiteSpace(key))
        return Xml("<status>REQUEST_DENIED</status>\n <error_message>You must use an API key to authenticate each request to Google Maps Platform APIs.</error_message>");
    if (string.IsNullOrWhiteSpace(address))
        return Xml("<status>INVALID_REQUEST</status>");
    var enderecos = StandInWeb.ReadArray(Path.Combine(data, "enderecos.json"));
    var achado = enderecos.FirstOrDefault(e => Chave((string)e["endereco"]) == Chave(address));
    if (achado == null)
        return Xml("<status>ZERO_RESULTS</status>");
    var lat = ((double)achado["lat"]).ToString(CultureInfo.InvariantCulture);
    var lng = ((double)achado["lng"]).ToString(CultureInfo.InvariantCulture);
    return Xml("<status>OK</status>\n <result>\n  <type>street_address</type>\n  <formatted_address>" + SecurityElement.Escape((string)achado["endereco"]) +
               "</formatted_address>\n  <geometry>\n   <location>\n    <lat>" + lat + "</lat>\n    <lng>" + lng +
               "</lng>\n   </location>\n   <location_type>ROOFTOP</location_type>\n  </geometry>\n </result>");
});

StandInWeb.Run(app);

static IResult Xml(string corpo) =>
    Results.Text("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<GeocodeResponse>\n " + corpo + "\n</GeocodeResponse>\n", "application/xml; charset=UTF-8");

static string Chave(string endereco) =>
    new string((endereco ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
