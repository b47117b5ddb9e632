/*
 * Runs CommonHelper<T> and CommonHelperEx<T> through typed inserts, lookups by condition object,
 * raw SQL or procedure name, paging, aggregates, updates and deletes, then the HTML pager.
 * Conditions are always made with CommonCondition<ProductCondition>.Init(). Each test leans on
 * rows it inserted a few steps earlier, so the asserts only hold in the order written. Moving or
 * dropping an insert, update or delete changes the counts, sums and page contents that follow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUABETO.ComLib;
using Xunit;

namespace ComLibTests
{
    public class CommonHelperTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test, so StandIn.Start() runs before
        /// each test rather than once for the class.
        /// </summary>
        public CommonHelperTests()
        {
            StandIn.Start();
        }

        /// <summary>
        /// Builds a fresh condition for each query, so a field set on one condition never leaks
        /// into another.
        /// </summary>
        private static ProductCondition Condition()
        {
            return CommonCondition<ProductCondition>.Init();
        }

        [Fact]
        public void InsertsReadsPagesCountsUpdatesAndDeletes()
        {
            // Mũ appears twice on purpose: the later update and delete by name must hit two rows.
            string[] names = { "Quần", "Mũ", "Giày", "Tất", "Mũ" };
            List<int> ids = new List<int>();
            for (int i = 0; i < names.Length; i++)
            {
                // Prices come out as 10, 20, 30, 40 and 50, and ACTIVE is true for the first,
                // third and fifth rows. Every later sum, max and price filter depends on these
                // numbers.
                ids.Add(CommonHelper<Product>.Insert(new Product { NAME = names[i], PRICE = 10m * (i + 1), ACTIVE = i % 2 == 0, CREATE_DATE = new DateTime(2026, 12, 10) }));
            }
            // Insert returns the new identity, and the five rows are expected to get consecutive
            // ids.
            Assert.Equal(Enumerable.Range(ids[0], 5), ids);

            ProductCondition byName = Condition();
            byName.NAME = "Quần";
            Product quan = CommonHelper<Product>.GetOne(byName);
            Assert.Equal(10m, quan.PRICE);
            Assert.True(quan.ACTIVE);
            Assert.Equal(new DateTime(2026, 12, 10), quan.CREATE_DATE);
            // Raw SQL is accepted in place of a condition; price 40 belongs to the fourth insert.
            Assert.Equal("Tất", CommonHelper<Product>.GetOne("SELECT TOP 1 * FROM PRODUCT WHERE [PRICE] = 40").NAME);
            // The same lookup is also expected to work through the stored procedure named as the
            // second argument.
            Assert.Equal(10m, CommonHelper<Product>.GetOne(byName, "proGetOne").PRICE);

            ProductCondition byId = Condition();
            byId.ORDER_BY = "ID";
            // Pages are counted from 1: page 2 of size 2 in ID order is the third and fourth rows.
            // Page 3 holds only the fifth.
            Assert.Equal(new[] { "Giày", "Tất" }, CommonHelper<Product>.GetList(byId, 2, 2).Select(p => p.NAME));
            Assert.Equal(new[] { "Mũ" }, CommonHelper<Product>.GetList(byId, 3, 2).Select(p => p.NAME));
            // The XML form wraps each column value in an element named after the column.
            Assert.Contains("<NAME>Giày</NAME>", CommonHelper<Product>.GetList2Xml(byId, 2, 2));
            ProductCondition dear = Condition();
            // The test expects PRICE_MORE set to 25 to match the three prices above it: 30, 40 and
            // 50.
            dear.PRICE_MORE = "25";
            Assert.Equal(3, CommonHelper<Product>.GetList(dear).Count);
            // The three names expected here in NAME order hold Mũ once, although it is stored
            // twice.
            Assert.Equal(new[] { "Giày", "Mũ", "Quần" }, CommonHelper<Product>.GetList(Condition(), "NAME", 3).Select(p => p.NAME));

            Assert.Equal(5, CommonHelper<Product>.Count(Condition()));
            Assert.Equal(3, CommonHelper<Product>.Count(dear));
            // Sum 10+20+30+40+50 = 150; Max is the largest price, 50.
            Assert.Equal(150m, CommonHelper<Product>.Sum("PRICE", Condition()));
            Assert.Equal(50m, CommonHelper<Product>.Max("PRICE"));
            int total = 0;
            // With 5 rows and a page size of 2 there are 3 pages; the row count comes back through
            // the ref argument.
            Assert.Equal(3, CommonHelper<Product>.GetTotalPages(Condition(), 2, ref total));
            Assert.Equal(5, total);
            total = 0;
            // The three rows above 25 at 2 per page make 2 pages, here counted through the named
            // procedure.
            Assert.Equal(2, CommonHelper<Product>.GetTotalPagesEx(dear, "proGetList", 2, ref total));
            Assert.Equal(3, total);

            quan.PRICE = 33m;
            // Updates the row whose NAME column equals the given value; 1 is the number of rows
            // changed.
            Assert.Equal(1, CommonHelper<Product>.Update(quan, "NAME", "Quần"));
            Assert.Equal(33m, CommonHelper<Product>.GetOne(byName).PRICE);
            ProductCondition mu = Condition();
            mu.NAME = "Mũ";
            // Only the listed column PRICE is written, so the null NAME of the new Product leaves
            // both Mũ rows' names alone. The delete by the same name later still finds 2 rows.
            Assert.Equal(2, CommonHelper<Product>.Update(new Product { PRICE = 25m }, new[] { "PRICE" }, false, mu));
            Assert.Equal(2, CommonHelper<Product>.Count(" WHERE [PRICE] = 25"));

            // Deletes by identity; the next delete by condition removes both Mũ rows, leaving Giày
            // and Tất.
            Assert.Equal(1, CommonHelper<Product>.Delete(ids[0]));
            Assert.Equal(2, CommonHelper<Product>.Delete(mu));
            Assert.Equal(2, CommonHelper<Product>.Count(Condition()));
            // CurrentIdentity still gives the last id handed out, even though that row is deleted
            // now.
            Assert.Equal(ids[4], CommonHelper<Product>.CurrentIdentity());
            // A filter that matches no row, even with GROUP BY, is expected to give 0 rather than
            // null.
            Assert.Equal(0m, CommonHelper<Product>.Sum("PRICE", " WHERE [PRICE] < 0 GROUP BY [ACTIVE]"));

            // Names that contain SQL words must be matched as values. Deleting one removes one row
            // and leaves the other in place.
            CommonHelper<Product>.Insert(new Product { NAME = "ANYWHERE ELSE" });
            CommonHelper<Product>.Insert(new Product { NAME = "ANYELSE" });
            ProductCondition anywhere = Condition();
            anywhere.NAME = "ANYWHERE ELSE";
            Assert.Equal(1, CommonHelper<Product>.Delete(anywhere));
            Assert.Null(CommonHelper<Product>.GetOne(anywhere));
        }

        [Fact]
        public void UnknownColumnGivesNullOrZero()
        {
            // With a column that does not exist, the list and single-row reads give null and the
            // aggregates give 0, instead of throwing.
            Assert.Null(CommonHelper<Product>.GetList("SELECT * FROM PRODUCT WHERE [NO_SUCH_COLUMN] = 1"));
            Assert.Null(CommonHelper<Product>.GetOne("SELECT TOP 1 * FROM PRODUCT WHERE [NO_SUCH_COLUMN] = 1"));
            Assert.Equal(0, CommonHelper<Product>.Count(" WHERE [NO_SUCH_COLUMN] = 1"));
            Assert.Equal(0m, CommonHelper<Product>.Max("NO_SUCH_COLUMN"));
        }

        [Fact]
        public void SecondDatabaseInsertsReadsPagesCountsUpdatesAndDeletes()
        {
            // CommonHelperEx works on a second database, so these rows are counted apart from
            // those of the other tests.
            foreach (string name in new[] { "Bàn", "Ghế", "Tủ" })
            {
                Assert.True(CommonHelperEx<Product>.Insert(new Product { NAME = name, PRICE = 100m }) > 0);
            }
            ProductCondition ghe = Condition();
            ghe.NAME = "Ghế";
            Product chair = CommonHelperEx<Product>.GetOne(ghe);
            Assert.Equal(100m, chair.PRICE);
            ProductCondition byId = Condition();
            byId.ORDER_BY = "ID";
            // Three rows at 2 per page leave only the third on page 2.
            Assert.Equal(new[] { "Tủ" }, CommonHelperEx<Product>.GetList(byId, 2, 2).Select(p => p.NAME));
            Assert.Equal(3, CommonHelperEx<Product>.Count(Condition()));

            chair.PRICE = 120m;
            // The key value is passed as a string, hence the concatenation with an empty string.
            Assert.Equal(1, CommonHelperEx<Product>.Update(chair, "ID", chair.ID + ""));
            Assert.Equal(120m, CommonHelperEx<Product>.GetOne(ghe).PRICE);
            Assert.Equal(1, CommonHelperEx<Product>.Delete(chair.ID));
            Assert.Equal(2, CommonHelperEx<Product>.Count(Condition()));
            ProductCondition tu = Condition();
            // A name that begins with WHERE must be treated as a value. It deletes nothing and the
            // count stays at 2.
            tu.NAME = "WHERE Tủ";
            Assert.Equal(0, CommonHelperEx<Product>.Delete(tu));
            Assert.Equal(2, CommonHelperEx<Product>.Count(Condition()));

            // The row is written with only a NAME. The expected sums over PRICE and ID are 0 and
            // that row's id, one value per column in the order given.
            QUABETO.ComLib.DB.DBAccessEx.Insert("INSERT INTO PRODUCT (NAME) VALUES (N'Sổ')");
            ProductCondition so = Condition();
            so.NAME = "Sổ";
            Assert.Equal(new[] { 0m, CommonHelperEx<Product>.GetOne(so).ID }, CommonHelperEx<Product>.Sum(new[] { "PRICE", "ID" }, so));
        }

        [Fact]
        public void PaginationLinksPagesAroundTheCurrentOne()
        {
            // For page 3 of 7 the links cover two pages on each side of the current one (1 to 5).
            // The current page is a plain span, and the previous and next links carry p=min1 and
            // p=plus1.
            Assert.Equal("<div class=\"pagination\"><ul><li><a href=\"/products?p=min1\" >«</a></li>"
                + "<li><a href=\"/products?p=1\">1</a></li><li><a href=\"/products?p=2\">2</a></li><li><span>3</span></li>"
                + "<li><a href=\"/products?p=4\">4</a></li><li><a href=\"/products?p=5\">5</a></li>"
                + "<li><a href=\"/products?p=plus1\">»</a></li></ul></div>", CommonHelper<Product>.Pagination(3, 7, "/products"));
            // Every other overload and the CommonHelperEx versions must show the same window
            // around page 3.
            string[] pages = {
                CommonHelper<Product>.Pagination(3, 7, "/products", 10), CommonHelper<Product>.PaginationEx(3, 7, "/products"),
                CommonHelperEx<Product>.Pagination(3, 7, "/products"), CommonHelperEx<Product>.Pagination(3, 7, "/products", 10),
                CommonHelperEx<Product>.PaginationEx(3, 7, "/products") };
            foreach (string html in pages)
            {
                Assert.Contains("<li><span>3</span></li>", html);
                Assert.Contains("«</a>", html);
                Assert.Contains("»</a>", html);
                foreach (int page in new[] { 1, 2, 4, 5 }) Assert.Contains(">" + page + "</a>", html);
                Assert.DoesNotContain(">6</a>", html);
            }

            string[] single = {
                CommonHelper<Product>.Pagination(1, 1, "/products"), CommonHelper<Product>.Pagination(1, 1, "/products", 10),
                CommonHelper<Product>.PaginationEx(1, 1, "/products"), CommonHelperEx<Product>.Pagination(1, 1, "/products"),
                CommonHelperEx<Product>.Pagination(1, 1, "/products", 10), CommonHelperEx<Product>.PaginationEx(1, 1, "/products") };
            // One page in total gives no pager at all, only an empty string.
            foreach (string html in single) Assert.Equal("", html);
        }
    }
}
