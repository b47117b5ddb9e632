/*
 * Plain data holder with four text values, a date-time kept as text, and an integer count.
 */
namespace QUABETO.ComLib
{
    public class BlackListItem
    {
        public string VALUE_TEXT { get; set; }
        public string VALUE_TEXT1 { get; set; }
        public string VALUE_TEXT2 { get; set; }
        public string VALUE_TEXT3 { get; set; }
        public string DATE_TIME { get; set; }
        public int COUNT { get; set; }
    }
}
