/*
 * Holds the search options for one condition: the logical operator, the search type and the
 * ordering. A new instance defaults to AND with an EQUAL match and empty ordering values.
 */
using QUABETO.ComLib.Constants;

namespace QUABETO.ComLib
{
    public class Operators
    {
        /**
         * constructor
         */
        public Operators() {

            OPERATOR = SQLOPERATORS.AND;
            SEARCH_TYPE = SQLSEARCHTYPES.EQUAL;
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
