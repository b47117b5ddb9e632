using QUABETO.ComLib.XML;
using System.Web;
using System.Web.UI.WebControls;
using QUABETO.ComLib.File;

namespace QUABETO.ComLib
{
    public class CommonModel
    {
        public string ALTER_INTERFACE { get; set; }
        public string ALTER_INTERFACE_VALUES { get; set; }
        public string QUANTITY { get; set; }
        public string ITEMS_PER_PAGE { get; set; }
        public string NEW_PAGE { get; set; }
        public int CURRENT_PAGE { get; set; }
        public string SHOW_PAGING { get; set; }
        public string DEFAULT_URL_VI { get; set; }
        public string DEFAULT_URL_ORTHER { get; set; }
        public string URL_REFERRER { get; set; }
        public string LIST_VIEWCHILD { get; set; }
    }
}
