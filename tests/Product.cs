using System;
using QUABETO.ComLib;

namespace ComLibTests
{
    /// <summary>
    /// A model of the table PRODUCT, as the library's users write them.
    /// </summary>
    public class Product
    {
        public int ID { get; set; }
        public string NAME { get; set; }
        public decimal PRICE { get; set; }
        public bool ACTIVE { get; set; }
        public DateTime CREATE_DATE { get; set; }

        /// <summary>
        /// The SQL builder takes the table name from ToString(), so this value is the table used in
        /// INSERT and UPDATE.
        /// </summary>
        public override string ToString()
        {
            return "PRODUCT";
        }
    }
}

namespace ComLibTests
{
    /// <summary>
    /// The same fields in the table BOOK.
    /// </summary>
    public class Book : Product
    {
        /// <summary>
        /// Only the name changes, so the same columns map to the table BOOK.
        /// </summary>
        public override string ToString()
        {
            return "BOOK";
        }
    }

    /// <summary>
    /// A search condition on PRODUCT, made with CommonCondition&lt;T&gt;.Init().
    /// </summary>
    public class ProductCondition : CommonCondition
    {
        public int ID { get; set; }
        public string NAME { get; set; }
        public decimal PRICE { get; set; }
        /// <summary>
        /// The _MORE suffix makes the search builder write "[PRICE] &gt; value" rather than an
        /// equality.
        /// </summary>
        public string PRICE_MORE { get; set; }
    }
}
