/*
 * A plain data holder for aggregated figures: a few named integer and decimal totals, plus generic
 * numbered decimal and string slots, with a shallow copy and a fixed ToString.
 */
namespace QUABETO.ComLib
{
    /// <summary>
    /// Every property is an auto-property with no validation. An unset number reads as zero and an
    /// unset string reads as null.
    /// </summary>
    public class CommonSummary
    {
        public CommonSummary() { }

        public int TOTAL_CUSTOMERS { get; set; }

        public int TOTAL_ORDERS { get; set; }

        public int TOTAL_JOBS { get; set; }

        public int TOTAL_ITEMS { get; set; }

        public decimal TOTAL_DEBIT { get; set; }

        public decimal TOTAL_PAYMENT { get; set; }

        public decimal TOTAL_AMOUNT { get; set; }

        public int TOTALROWS { get; set; }

        /// <summary>
        /// VALUE through VALUE_40 make 41 decimal slots, and NAME through NAME_10 make 11 string
        /// slots. This class gives none of them a fixed meaning, so every reader must agree with
        /// whichever code fills them.
        /// </summary>
        public decimal VALUE { get; set; }

        public decimal VALUE_1 { get; set; }

        public decimal VALUE_2 { get; set; }

        public decimal VALUE_3 { get; set; }

        public decimal VALUE_4 { get; set; }

        public decimal VALUE_5 { get; set; }

        public decimal VALUE_6 { get; set; }

        public decimal VALUE_7 { get; set; }

        public decimal VALUE_8 { get; set; }

        public decimal VALUE_9 { get; set; }

        public decimal VALUE_10 { get; set; }

        public decimal VALUE_11 { get; set; }

        public decimal VALUE_12 { get; set; }

        public decimal VALUE_13 { get; set; }

        public decimal VALUE_14 { get; set; }

        public decimal VALUE_15 { get; set; }

        public decimal VALUE_16 { get; set; }

        public decimal VALUE_17 { get; set; }

        public decimal VALUE_18 { get; set; }

        public decimal VALUE_19 { get; set; }

        public decimal VALUE_20 { get; set; }

        public decimal VALUE_21 { get; set; }

        public decimal VALUE_22 { get; set; }

        public decimal VALUE_23 { get; set; }

        public decimal VALUE_24 { get; set; }

        public decimal VALUE_25 { get; set; }

        public decimal VALUE_26 { get; set; }

        public decimal VALUE_27 { get; set; }

        public decimal VALUE_28 { get; set; }

        public decimal VALUE_29 { get; set; }

        public decimal VALUE_30 { get; set; }

        public decimal VALUE_31 { get; set; }

        public decimal VALUE_32 { get; set; }

        public decimal VALUE_33 { get; set; }

        public decimal VALUE_34 { get; set; }

        public decimal VALUE_35 { get; set; }

        public decimal VALUE_36 { get; set; }

        public decimal VALUE_37 { get; set; }

        public decimal VALUE_38 { get; set; }

        public decimal VALUE_39 { get; set; }

        public decimal VALUE_40 { get; set; }

        public string NAME { get; set; }

        public string NAME_1 { get; set; }

        public string NAME_2 { get; set; }

        public string NAME_3 { get; set; }

        public string NAME_4 { get; set; }

        public string NAME_5 { get; set; }

        public string NAME_6 { get; set; }

        public string NAME_7 { get; set; }

        public string NAME_8 { get; set; }

        public string NAME_9 { get; set; }

        public string NAME_10 { get; set; }

        /// <summary>
        /// MemberwiseClone copies every property. Each one is a value type or a string, so changing
        /// a property on the copy leaves the original unchanged.
        /// </summary>
        public CommonSummary Copy()
        {
            return (CommonSummary)this.MemberwiseClone();
        }

        /// <summary>
        /// Returns the type name only, not any of the values, so logging an instance shows nothing
        /// of its contents.
        /// </summary>
        public override string ToString()
        {
            return "CommonSummary";
        }
    }
}
