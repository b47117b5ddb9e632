/*
 * Creates the ITEM table through a DBBase built with the name CNString, then inserts five rows,
 * reads them back a page at a time, counts them, updates one row and deletes another, printing
 * each step. Item's properties match the columns of that CREATE TABLE statement, and its ToString
 * returns the same table name. ItemCondition adds NAME to what CommonCondition holds. The steps
 * must run in this order, because each one after the inserts reads rows that earlier steps wrote.
 * Last, it saves a GlobalConfiguration, loads a new one, prints both settings, and prints a number
 * and today's date in set formats.
 */
using System;
using System.Data;
using QUABETO.ComLib;
using QUABETO.ComLib.DB;
using QUABETO.ComLib.DateTime;

namespace ComLibExample
{
    /// <summary>
    /// A model: its properties are the columns, ToString() names the table.
    /// </summary>
    public class Item
    {
        public int ID { get; set; }
        public string NAME { get; set; }
        public decimal PRICE { get; set; }
        public DateTime CREATE_DATE { get; set; }

        public override string ToString()
        {
            return "ITEM";
        }
    }

    /// <summary>
    /// A search condition: the fields to match, with OPERATOR, SEARCH_TYPE, ORDER_BY and ORDER_TYPE.
    /// </summary>
    public class ItemCondition : CommonCondition
    {
        public string NAME { get; set; }
    }

    public static class Program
    {
        public static void Main()
        {
            // CREATE TABLE fails when ITEM already exists, so this program needs a database that
            // does not yet have that table.
            new DBBase("CNString").ExecuteNonQuery("CREATE TABLE ITEM (ID INT IDENTITY(1,1) PRIMARY KEY, NAME NVARCHAR(200), PRICE DECIMAL(18,2), CREATE_DATE DATETIME)", CommandType.Text);
            foreach (string name in new[] { "Bút bi", "Vở", "Thước kẻ", "Tẩy", "Cặp sách" })
            {
                int id = CommonHelper<Item>.Insert(new Item { NAME = name, PRICE = 15000m, CREATE_DATE = DateTime.Today });
                Console.WriteLine("inserted " + id + ": " + name);
            }

            ItemCondition all = CommonCondition<ItemCondition>.Init();
            all.ORDER_BY = "ID";
            int total = 0;
            int pages = CommonHelper<Item>.GetTotalPages(all, 2, ref total);
            foreach (Item item in CommonHelper<Item>.GetList(all, 1, 2))
            {
                Console.WriteLine("page 1 of " + pages + ": " + item.ID + " " + item.NAME + " " + NumberUtil.ToString(item.PRICE) + " đ");
            }
            Console.WriteLine(CommonHelper<Item>.Pagination(1, pages, "/items"));
            Console.WriteLine("count: " + CommonHelper<Item>.Count(all));

            ItemCondition byName = CommonCondition<ItemCondition>.Init();
            byName.NAME = "Vở";
            Item notebook = CommonHelper<Item>.GetOne(byName);
            notebook.PRICE = 12000m;
            // C# evaluates the operands of + from left to right, so Update runs before the second
            // GetOne reads the price back for the same NAME.
            Console.WriteLine("updated: " + CommonHelper<Item>.Update(notebook, "ID", notebook.ID.ToString()) + ", price now " + NumberUtil.ToString(CommonHelper<Item>.GetOne(byName).PRICE) + " đ");
            byName.NAME = "Tẩy";
            // For the same reason Delete runs before Count, so the printed count is taken after
            // the row is gone.
            Console.WriteLine("deleted: " + CommonHelper<Item>.Delete(byName) + ", count: " + CommonHelper<Item>.Count(all));

            GlobalConfiguration config = new GlobalConfiguration();
            config.META.TITLE = "Văn phòng phẩm";
            config.SYS.MAIL_SERVER = "localhost";
            config.Save();
            GlobalConfiguration loaded = new GlobalConfiguration().Load();
            Console.WriteLine("site settings: " + loaded.META.TITLE + ", mail server " + loaded.SYS.MAIL_SERVER);

            Console.WriteLine(NumberUtil.ToString(1234567.5m, "vi", 2) + " đ on " + DateTimeConvert.GetDate(DateTime.Today, "dd/MM/yyyy"));
        }
    }
}
