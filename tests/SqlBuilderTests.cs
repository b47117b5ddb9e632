/*
 * Checks the SQL text that DataParse builds from model objects: INSERT and UPDATE with included or
 * excluded columns, WHERE clauses from set values, and search clauses whose property-name suffixes
 * choose the operator. Each result goes through Flat before comparing, so the tests check only the
 * tokens and their order, not the builder's spacing.
 */
using System;
using QUABETO.ComLib;
using QUABETO.ComLib.XML;
using Xunit;

namespace ComLibTests
{
    public class SqlBuilderTests
    {
        public class Note
        {
            public int ID { get; set; }
            public string TITLE { get; set; }
            public string CREATE_DATE { get; set; }

            /// <summary>
            /// The INSERT test expects the table name NOTE, which is what this returns.
            /// </summary>
            public override string ToString()
            {
                return "NOTE";
            }
        }

        /// <summary>
        /// Each property name's suffix sets its operator (_IN, _MORE, _IS_NULL, _OR_SEARCH,
        /// _MULTI_OR, _FR0/_TO0) for SQLSearchCondition; SQLSearchCondition_000 reads the RECEIPT
        /// and phone names.
        /// </summary>
        public class Search : CommonCondition
        {
            public string SEARCH_TYPE0 { get; set; }
            public string NAME { get; set; }
            public int ID { get; set; }
            public string CREATE_DATE_FR0 { get; set; }
            public string CREATE_DATE_TO0 { get; set; }
            public string ID_IN { get; set; }
            public string PRICE_MORE { get; set; }
            public string NOTE_IS_NULL { get; set; }
            public string CODE_OR_SEARCH { get; set; }
            public string TAG_MULTI_OR { get; set; }
            public string RECEIPTFROM { get; set; }
            public string RECEIPTTO { get; set; }
            public string CUSTOMERPHONE { get; set; }
            public string CUSTOMERPHONE2 { get; set; }
            public string PHONENUMBER { get; set; }
            public string PHONENUMBER2 { get; set; }
        }

        private static string Flat(string sql)
        {
            return System.Text.RegularExpressions.Regex.Replace(sql, @"\s+", " ").Trim();
        }

        /// <summary>
        /// The apostrophes in NAME test quote doubling, and each column type appears once: int,
        /// string, decimal, bool and DateTime.
        /// </summary>
        private static readonly Product Shirt = new Product { ID = 5, NAME = "Áo 'đỏ'", PRICE = 12.5m, ACTIVE = true, CREATE_DATE = new DateTime(2026, 12, 10) };

        [Fact]
        public void InsertLeavesOutExcludedFieldsAndDatesTheRecord()
        {
            string note = Flat(DataParse<Note>.ToSQLInsert(new Note { ID = 1, TITLE = "It's" }, new[] { "ID" }));
            // ID is excluded. CREATE_DATE is never set yet is inserted as today's yyyyMMdd, so
            // only the text up to the date is compared.
            Assert.StartsWith("INSERT INTO NOTE ( [TITLE] ,[CREATE_DATE] ) VALUES( N'It''s' ,N'" + DateTime.Now.ToString("yyyyMMdd"), note);
            Assert.EndsWith("; SELECT ISNULL(SCOPE_IDENTITY(),1) AS [SCOPE_IDENTITY]", note);
            // Values are written by type: decimal bare as 12.5, bool as 1, DateTime quoted as
            // yyyyMMdd, strings with an N prefix and doubled quotes.
            Assert.Contains("( [ID] ,[NAME] ,[PRICE] ,[ACTIVE] ,[CREATE_DATE] ) VALUES( 5 ,N'Áo ''đỏ''' ,12.5 ,1 ,'20261210' )", Flat(DataParse<Product>.ToSQLInsert(Shirt)));
            // An empty exclusion array yields no statement at all.
            Assert.Equal("", DataParse<Product>.ToSQLInsert(Shirt, new string[0]));
        }

        [Fact]
        public void UpdateSetsIncludedOrAllButExcludedFields()
        {
            // With false, the array lists the columns to set. They come out in property order,
            // NAME before PRICE, not in the array's order.
            Assert.Equal("UPDATE PRODUCT SET [NAME]=N'Áo ''đỏ''' ,[PRICE]=12.5 WHERE [ID]=5",
                Flat(DataParse<Product>.ToSQLUpdate(Shirt, new[] { "PRICE", "NAME" }, false, " WHERE [ID]=5")));
            // With true, the array lists the columns to leave out.
            Assert.Equal("UPDATE PRODUCT SET [NAME]=N'Áo ''đỏ''' ,[PRICE]=12.5 ,[ACTIVE]=1 ,[CREATE_DATE]='20261210' WHERE [ID]=5",
                Flat(DataParse<Product>.ToSQLUpdate(Shirt, new[] { "ID" }, true, " WHERE [ID]=5")));
            Assert.StartsWith("UPDATE PRODUCT SET [ID]=5 ,", Flat(DataParse<Product>.ToSQLUpdate(Shirt, " WHERE [ID]=5")));
            // A null include list also yields an empty string.
            Assert.Equal("", DataParse<Product>.ToSQLUpdate(Shirt, null, false, " WHERE [ID]=5"));
        }

        [Fact]
        public void ConditionMatchesSetValues()
        {
            Assert.Equal("WHERE [ID]=5 AND [NAME]=N'Áo ''đỏ''' AND [PRICE]=12.5 AND [ACTIVE]=1 AND [CREATE_DATE]='20261210'", Flat(DataParse<Product>.SQLCondition(Shirt)));
            // Zero numbers and the default date are skipped, but false is kept and written as 0.
            Assert.Equal("WHERE [NAME]=N'x' AND [ACTIVE]=0", Flat(DataParse<Product>.SQLCondition(new Product { NAME = "x" })));
        }

        [Fact]
        public void SearchConditionReadsSuffixesOperatorsAndOrder()
        {
            Search s = CommonCondition<Search>.Init();
            s.SEARCH_TYPE = "LIKE";
            // SEARCH_TYPE0 is the wildcard put round the LIKE value, giving '%Hà%'.
            s.SEARCH_TYPE0 = "%";
            s.NAME = "Hà";
            s.CREATE_DATE_FR0 = "20261201";
            s.CREATE_DATE_TO0 = "20261231";
            s.ID_IN = "1,2";
            s.PRICE_MORE = "100";
            s.NOTE_IS_NULL = "1";
            // '$@$' separates the values; each becomes its own LIKE, and the LIKEs are joined with
            // OR.
            s.TAG_MULTI_OR = "a$@$b";
            s.ORDER_BY = "ID";
            s.ORDER_TYPE = "DESC";
            // The BETWEEN range comes after the suffix clauses, not at the place where its
            // properties are declared.
            Assert.Equal("WHERE [NAME] LIKE N'%Hà%' AND ([ID] IN ('1','2')) AND ([PRICE] > N'100') AND ([NOTE] IS NULL)"
                + " AND ([CREATE_DATE] BETWEEN '20261201' AND '20261231') AND ( ([TAG] LIKE N'a') OR ([TAG] LIKE N'b') ) ORDER BY ID DESC",
                Flat(DataParse<Search>.SQLSearchCondition(s)));

            Search words = CommonCondition<Search>.Init();
            words.ID = 3;
            words.CODE_OR_SEARCH = "ao so mi";
            // The phrase is searched whole and as each pair of neighbouring words, all ORed
            // together, and that group is joined to [ID] with OR.
            Assert.Equal("WHERE [ID] = 3 OR ( ([CODE] = N'ao so mi') OR ([CODE] = N'ao so') OR ([CODE] = N'so mi') )",
                Flat(DataParse<Search>.SQLSearchCondition(words)));

            Search order = CommonCondition<Search>.Init();
            order.ORDER_BY = "NAME";
            // With no filters there is no WHERE, and the empty ORDER_TYPE adds nothing. This
            // result is compared unflattened, so the spaces around it count.
            Assert.Equal(" ORDER BY NAME ", DataParse<Search>.SQLSearchCondition(order));

            Search form = CommonCondition<Search>.Init();
            form.OPERATOR = "or";
            form.SEARCH_TYPE = "contains";
            form.NAME = "Hà";
            form.ID = 3;
            form.ORDER_BY = "NAME DESC, ID";
            form.ORDER_TYPE = "SIDEWAYS";
            // An unknown ORDER_TYPE is dropped, while a column list in ORDER_BY is kept as
            // written. 'contains' is not LIKE, so NAME is compared with =.
            Assert.Equal("WHERE [NAME] = N'Hà' or [ID] = 3 ORDER BY NAME DESC, ID", Flat(DataParse<Search>.SQLSearchCondition(form)));
            form.ORDER_BY = "price (high to low)";
            // ORDER_BY text with spaces and parentheses drops the whole ORDER BY clause.
            Assert.Equal("WHERE [NAME] = N'Hà' or [ID] = 3", Flat(DataParse<Search>.SQLSearchCondition(form)));
        }

        [Fact]
        public void SearchCondition000ReadsItsNamedRanges()
        {
            Search z = CommonCondition<Search>.Init();
            z.NAME = "Hà";
            z.SEARCH_TYPE = "LIKE";
            z.RECEIPTFROM = "20261201";
            z.RECEIPTTO = "20261231";
            z.ORDER_BY = "ID";
            z.ORDER_TYPE = "DESC";
            // RECEIPTFROM and RECEIPTTO become one RECEIPTDATE range, with the column name
            // unbracketed.
            Assert.Equal("WHERE [NAME] LIKE N'%Hà%' AND (RECEIPTDATE BETWEEN '20261201' AND '20261231') ORDER BY ID DESC", Flat(DataParse<Search>.SQLSearchCondition_000(z)));
            z.ORDER_TYPE = "SIDEWAYS";
            Assert.EndsWith("ORDER BY ID", Flat(DataParse<Search>.SQLSearchCondition_000(z)));
            z.OPERATOR = "or";
            z.SEARCH_TYPE = "contains";
            z.ORDER_BY = "price (high to low)";
            Assert.Equal("WHERE [NAME] = N'Hà' or (RECEIPTDATE BETWEEN '20261201' AND '20261231')", Flat(DataParse<Search>.SQLSearchCondition_000(z)));

            Search phones = CommonCondition<Search>.Init();
            phones.CUSTOMERPHONE = "0901";
            phones.CUSTOMERPHONE2 = "0902";
            phones.PHONENUMBER = "0903";
            phones.PHONENUMBER2 = "0904";
            // Each phone pair is ORed inside brackets and the pairs are ANDed; these values get no
            // N prefix.
            Assert.Equal("WHERE (CUSTOMERPHONE = '0901' OR CUSTOMERPHONE2 = '0902') AND (PHONENUMBER = '0903' OR PHONENUMBER2 = '0904')",
                Flat(DataParse<Search>.SQLSearchCondition_000(phones)));
        }
    }
}
