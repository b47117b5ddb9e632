/*
 * Checks DBAccess and DBAccessEx, the static front ends for running SQL on the first and second
 * database, and their generic forms that map rows to models. The tests share one database, so each
 * creates or fills only its own table. The last test temporarily points DBAccessEx at the first
 * database and always points it back at CNStringEx afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using QUABETO.ComLib.DB;
using Xunit;

namespace ComLibTests
{
    public class DBAccessTests
    {
        public DBAccessTests()
        {
            StandIn.Start();
        }

        [Fact]
        public void RunsSqlThroughProRunSql()
        {
            DBAccess.ExecuteNonQuery("CREATE TABLE ACCESS_ITEM (ID INT IDENTITY(1,1) PRIMARY KEY, NAME NVARCHAR(100), QTY INT)");
            Assert.Equal(1, DBAccess.Insert("INSERT INTO ACCESS_ITEM (NAME, QTY) VALUES (N'Sách', 2)"));
            Assert.Equal(1, DBAccess.InsertEx("INSERT INTO ACCESS_ITEM (NAME, QTY) VALUES (N'Vở', 3)"));
            // Both rows change: Sách goes from 2 to 3 and Vở from 3 to 4.
            Assert.Equal(2, DBAccess.Update("UPDATE ACCESS_ITEM SET QTY = QTY + 1"));
            DataTable table = DBAccess.Select("SELECT * FROM ACCESS_ITEM ORDER BY ID").Tables[0];
            Assert.Equal("Vở", table.Rows[1]["NAME"]);
            // The test expects the INT column to come back as a long (4L), not an int.
            Assert.Equal(4L, table.Rows[1]["QTY"]);
            Assert.Equal(1, DBAccess.Delete("DELETE FROM ACCESS_ITEM WHERE NAME = N'Vở'"));
            Assert.Equal(1, DBAccess.ExecuteQuery("SELECT * FROM ACCESS_ITEM").Tables[0].Rows.Count);
            // Select is expected to return null for a statement that is not a SELECT. The row
            // count of 1 read later shows this DELETE did not run.
            Assert.Null(DBAccess.Select("DELETE FROM ACCESS_ITEM"));

            // Builds the parameter array for proGetOne from parallel arrays of names, types and
            // values. The condition picks Sách, whose QTY is now 3.
            SqlParameter[] param = new DBBase().BSSqlParameter(new[] { "@Condition", "@Table", "@OrderBy" },
                new[] { SqlDbType.NVarChar, SqlDbType.VarChar, SqlDbType.NVarChar }, new object[] { " WHERE [QTY] = 3", "ACCESS_ITEM", "" });
            Assert.Equal("Sách", DBAccess.Select("proGetOne", param).Tables[0].Rows[0]["NAME"]);
            // SELECT is accepted in upper, lower and mixed case.
            Assert.Equal(1, new DBAccess().SelectEx("SELECT * FROM ACCESS_ITEM").Tables[0].Rows.Count);
            Assert.Equal(1, new DBAccess().SelectEx("select * from ACCESS_ITEM").Tables[0].Rows.Count);
            Assert.Equal(1, DBAccess.Select("Select * From ACCESS_ITEM").Tables[0].Rows.Count);
            Assert.Equal("ComLib", DBAccess.GetDBBase("CNString").CurrentDatabaseName());
            // A null connection name gives a null DBBase rather than an exception.
            Assert.Null(DBAccess.GetDBBase(null));
        }

        [Fact]
        public void FailedProcedureIsLoggedWithItsParameters()
        {
            // A fresh GUID in the ORDER BY makes the text unique to this run, so finding it in the
            // log proves this very failure was written.
            string orderBy = " ORDER BY [NAME_" + Guid.NewGuid().ToString("N") + "]";
            SqlParameter[] param = new DBBase().BSSqlParameter(new[] { "@Condition", "@Table", "@OrderBy", "@IsCount" },
                new[] { SqlDbType.NVarChar, SqlDbType.VarChar, SqlDbType.NVarChar, SqlDbType.Int }, new object[] { "", "NO_SUCH_TABLE", orderBy, 0 });
            Assert.Throws<SqlException>(() => DBAccess.Select("proGetOne", param));
            // Log files are named after today's date in the logs folder under the application base
            // directory.
            Assert.Contains(orderBy, System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", DateTime.Now.ToString("yyyy-MM-dd") + ".log")));
        }

        [Fact]
        public void MapsModelsThroughDBAccessOfT()
        {
            // The inserted row is then found with Select, which takes only the WHERE part of the
            // query.
            DBAccess<Book>.Insert(new Book { NAME = "Truyện Kiều", PRICE = 45.5m, ACTIVE = true, CREATE_DATE = new DateTime(2026, 12, 1) }, new[] { "ID" });
            Book kieu = DBAccess<Book>.Select("WHERE [NAME] = N'Truyện Kiều'")[0];
            Assert.Equal(45.5m, kieu.PRICE);
            Assert.Equal(new DateTime(2026, 12, 1), kieu.CREATE_DATE);

            kieu.PRICE = 50m;
            // Only PRICE is written, and only to the row the condition selects; 1 is the number of
            // rows changed.
            Assert.Equal(1, DBAccess<Book>.Update(kieu, new[] { "PRICE" }, false, "[ID] = " + kieu.ID));
            Assert.Equal(50m, DBAccess<Book>.Select("WHERE [ID] = " + kieu.ID)[0].PRICE);
        }

        [Fact]
        public void RunsSqlDirectlyOnTheSecondDatabase()
        {
            // InsertEx is given a batch that ends in SELECT SCOPE_IDENTITY() and returns the new
            // id.
            int id = DBAccessEx.InsertEx("INSERT INTO BOOK (NAME, PRICE) VALUES (N'Số đỏ', 30); SELECT SCOPE_IDENTITY()");
            Assert.True(id > 0);
            Assert.Equal(1, DBAccessEx.Update("UPDATE BOOK SET PRICE = 35 WHERE ID = " + id));
            Assert.Equal(35m, DBAccessEx<Book>.Select("WHERE ID = " + id)[0].PRICE);
            int id2 = DBAccessEx<Book>.Insert(new Book { NAME = "Dế Mèn", PRICE = 20m }, new[] { "ID" });
            // The generic Insert also returns the new identity, which follows the previous one.
            Assert.Equal(id + 1, id2);
            // BOOK in the second database is expected to hold exactly these two rows at this
            // point.
            Assert.Equal(2, DBAccessEx.Select("SELECT * FROM BOOK").Tables[0].Rows.Count);
            Assert.Equal(1, DBAccessEx.Delete("DELETE FROM BOOK WHERE ID = " + id2));

            try
            {
                // The test expects this call to point DBAccessEx at the first database, so the
                // Select finds no row inserted in the second one.
                Assert.Equal("ComLib", DBAccessEx.GetDBBase("CNString").CurrentDatabaseName());
                Assert.Equal(0, DBAccessEx.Select("SELECT * FROM BOOK WHERE NAME = N'Số đỏ'").Tables[0].Rows.Count);
            }
            finally
            {
                // Points DBAccessEx back at the second database even if an assert fails, so other
                // tests keep working on it.
                DBAccessEx.GetDBBase("CNStringEx");
            }
        }
    }
}
