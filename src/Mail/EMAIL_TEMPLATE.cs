/*
 * Holds one language's template text (title, subject, body) and copies it with a shallow
 * member-wise clone.
 */
namespace QUABETO.ComLib.Mail
{
    public class EMAIL_TEMPLATE
    {
        public string LANGUAGE { get; set; }

        public string TITLE { get; set; }

        public string SUBJECT { get; set; }

        public string BODY { get; set; }
        public EMAIL_TEMPLATE Copy()
        {
            return (EMAIL_TEMPLATE)this.MemberwiseClone();
        }
    }
}
