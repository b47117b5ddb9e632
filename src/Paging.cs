/*
 * Paging carries page state for a list view and can build itself from the current web request.
 * PagingCondition holds a bare page number, page count and page size. GetPaging starts from
 * defaults of page 1 and 10 items per page, and overrides them only with positive integers read
 * from the request.
 */
namespace QUABETO.ComLib
{
    public class Paging
    {
        public Paging()
        {
            m_nCURRENT_PAGE = 1;
            m_nTOTAL_PAGE = 0;
            m_nITEM_PER_PAGE = 10;
            m_nTOTAL_ITEMS = 0;
            m_strPAGINATION = "";
            m_strLink = "";
        }

        private int m_nCURRENT_PAGE;
        private int m_nTOTAL_PAGE;
        private int m_nITEM_PER_PAGE;
        private int m_nTOTAL_ITEMS;
        private string m_strPAGINATION;
        private string m_strLink;
        public int CURRENT_PAGE
        {
            get { return m_nCURRENT_PAGE; }
            set { m_nCURRENT_PAGE = value; }
        }

        public int TOTAL_PAGES
        {
            get { return m_nTOTAL_PAGE; }
            set { m_nTOTAL_PAGE = value; }
        }

        public int ITEM_PER_PAGE
        {
            get { return m_nITEM_PER_PAGE; }
            set { m_nITEM_PER_PAGE = value; }
        }

        public int TOTAL_ITEMS
        {
            get { return m_nTOTAL_ITEMS; }
            set { m_nTOTAL_ITEMS = value; }
        }

        public string PAGINATION
        {
            get { return m_strPAGINATION; }
            set { m_strPAGINATION = value; }
        }

        public string LINK
        {
            get { return m_strLink; }
            set { m_strLink = value; }
        }

        /// <summary>
        /// Outside a request, HttpContext.Current is null and the defaults come back unchanged.
        /// Request[name] searches the query string, form, cookies and server variables. A missing,
        /// non-numeric, zero or negative value keeps the default, so "?curent_page=0" still yields
        /// page 1. TOTAL_PAGES, TOTAL_ITEMS, PAGINATION and LINK are left for the caller to fill.
        /// </summary>
        public static Paging GetPaging(string currentPageName = "curent_page", string itemPerPageName = "items_per_page")
        {
            Paging paging = new Paging();
            System.Web.HttpContext context = System.Web.HttpContext.Current;
            if (context == null)
            {
                return paging;
            }
            paging.CURRENT_PAGE = NumberUtil.TryParseInt(context.Request[currentPageName], paging.CURRENT_PAGE);
            paging.ITEM_PER_PAGE = NumberUtil.TryParseInt(context.Request[itemPerPageName], paging.ITEM_PER_PAGE);
            return paging;
        }
    }

    public class PagingCondition
    {
        public PagingCondition()
        {
            // Starts every field at -1, unlike Paging's starting values of 1, 0 and 10.
            m_nCURRENT_PAGE = -1;
            m_nTOTAL_PAGE = -1;
            m_nITEM_PER_PAGE = -1;
        }

        public PagingCondition(int currentPage, int totalPage, int itemPerPage)
        {
            m_nCURRENT_PAGE = currentPage;
            m_nTOTAL_PAGE = totalPage;
            m_nITEM_PER_PAGE = itemPerPage;
        }

        private int m_nCURRENT_PAGE;
        private int m_nTOTAL_PAGE;
        private int m_nITEM_PER_PAGE;
        public int CURRENT_PAGE
        {
            get { return m_nCURRENT_PAGE; }
            set { m_nCURRENT_PAGE = value; }
        }

        public int TOTAL_PAGE
        {
            get { return m_nTOTAL_PAGE; }
            set { m_nTOTAL_PAGE = value; }
        }
        public int ITEM_PER_PAGE
        {
            get { return m_nITEM_PER_PAGE; }
            set { m_nITEM_PER_PAGE = value; }
        }
    }
}
