/*
 * Token reply fields named as in an OAuth 2.0 token response, with expires_in kept as text.
 */
namespace progSuporteTorvaDex.Model
{
    public class postToken
    {
        public string access_token { get; set; }

        public string token_type { get; set; }

        public string expires_in { get; set; }

        public string error_description { get; set; }

    }
    
}
