/*
 * Internal holder for email server settings, with Ssl and porta kept as strings.
 */
namespace progSuporteTorvaDex.Model
{
    class Smtp_email
    {
        public string email { get; set; }
        public string senha { get; set; }
        public string servidor { get; set; }
        public string Ssl { get; set; }
        public string porta { get; set; }
    }
}
