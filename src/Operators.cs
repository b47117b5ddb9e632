namespace QUABETO.ComLib
{
    public class Operators
    {
        /**
         * constructor
         */
        public Operators() {

            OPERATOR = " AND ";
            SEARCH_TYPE = " = ";
            SEARCH_TYPE0 = "";
            ORDER_BY = "";
            ORDER_TYPE = "";
        }

        public string OPERATOR { get; set; }

        public string SEARCH_TYPE{ get; set; }

        public string SEARCH_TYPE0 { get; set; }

        public string ORDER_BY{ get; set; }

        public string ORDER_TYPE{ get; set; }
    }
}
