/*
 * Cleans a free-text address and prepares a Google Geocoding request for it. It also declares
 * classes that mirror the XML reply: GeocodeResponse holds a result, which holds a geometry, which
 * holds a location with lat and lng.
 */
using System;
using System.Xml.Serialization;


namespace progSuporteTorvaDex.Model
{
    public class ConsultaLatLong
    {
        public static void Consulta(string endereco)
        {
            // Removes every character that is not a digit, a letter a–z, a listed accented letter
            // or whitespace; (?i) lets uppercase match too. For example, "Rua São João, 123 -
            // Centro" becomes "Rua São João 123  Centro".
            string pattern = @"(?i)[^0-9a-záéíóúàèìòùâêîôûãõç\s]";
            string replacement = "";
            System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex(pattern);
            string result = rgx.Replace(endereco, replacement);

            // The cleaned text is still percent-escaped, because spaces and accented letters
            // cannot go raw into the query string.
            string url = "https://maps.googleapis.com/maps/api/geocode/xml?address=" + Uri.EscapeDataString(result) + "&key=" + "YOUR_GOOGLE_MAPS_API_KEY";
            var client = new RestSharp.RestClient(url);
            var request = new RestSharp.RestRequest(RestSharp.Method.GET);
            request.AddHeader("cache-control", "no-cache");
            request.AddHeader("content-type", "application/json");         

        }
    }
    
        [XmlRoot("GeocodeResponse")]
        public class GeocodeResponse
        {
            public result result;
        }

    public class result
    {
        public geometry geometry;
    }

    public class geometry
    {
        public location location;
    }

    public class location
    {
        /// <summary>
        /// Coordinates stay as the text read from the XML and are not parsed to numbers.
        /// </summary>
        public string lat;
        public string lng;
    }

}
