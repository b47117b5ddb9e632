using System;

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

        public override string ToString()
        {
            return "PRODUCT";
        }
    }
}
