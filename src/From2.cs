/*
 * Data holder pairing a field name with an SQL string and an integer count.
 */
namespace QUABETO.ComLib
{
    public class From2
    {
        public string FIELDNAME { get; set; }

        public string SQLSTRING { get; set; }

        public int COUNT { get; set; }
    }
}
