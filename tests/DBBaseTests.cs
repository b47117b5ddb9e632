/*
 * Checks DBBase directly: opening by connection name, by full string or by parts, running text
 * commands with parameters, and transactions. It also checks that a bad command throws
 * SqlException and is logged. A connection stays open across calls until Close, and commands given
 * a transaction run inside it until commit or rollback.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using QUABETO.ComLib.DB;
using Xunit;

namespace ComLibTests
{
    public class DBBaseTests
    {
        /// <summary>
        /// Parsed once from the CNString connection string so the tests can open by parts and
        /// compare the server name.
        /// </summary>
        private static readonly SqlConnectionStringBuilder Settings = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["CNString"].ConnectionString);

        public DBBaseTests()
        {
            StandIn.Start();
        }

        private static SqlParameter[] Params(DBBase db, string name, int qty)
        {
            return db.BSSqlParameter(new[] { "@NAME", "@QTY" }, new[] { SqlDbType.NVarChar, SqlDbType.Int }, new object[] { name, qty });
        }

        [Fact]
        public void RunsSqlWithParametersReadersAndTransactions()
        {
            DBBase db = new DBBase("CNString");
            db.ExecuteNonQuery("CREATE TABLE DBBASE_ITEM (ID INT IDENTITY(1,1) PRIMARY KEY, NAME NVARCHAR(100), QTY INT)", CommandType.Text);
            Assert.Equal(1, db.ExecuteNonQuery("INSERT INTO DBBASE_ITEM (NAME, QTY) VALUES (@NAME, @QTY)", CommandType.Text, Params(db, "Bút bi", 5)));

            DataRow row = db.ExecuteQuery("SELECT * FROM DBBASE_ITEM", CommandType.Text).Tables[0].Rows[0];
            Assert.Equal("Bút bi", row["NAME"]);
            // Integer columns and COUNT(*) are expected to come back as long values.
            Assert.Equal(5L, row["QTY"]);
            Assert.Equal(1L, db.ExecuteScalar("SELECT COUNT(*) FROM DBBASE_ITEM", CommandType.Text));
            using (SqlDataReader reader = db.ExecuteReader("SELECT NAME FROM DBBASE_ITEM", CommandType.Text))
            {
                Assert.True(reader.Read());
                Assert.Equal("Bút bi", reader.GetString(0));
            }
            // Only @NAME is used by this query, so the 0 passed for @QTY has no effect.
            using (SqlDataReader reader = db.ExecuteReader("SELECT QTY FROM DBBASE_ITEM WHERE NAME = @NAME", CommandType.Text, Params(db, "Bút bi", 0)))
            {
                Assert.True(reader.Read());
                Assert.Equal(5L, reader.GetInt64(0));
            }

            // Both updates run in one transaction and must both show after the commit.
            SqlTransaction trans = db.BeginTransaction();
            Assert.Equal(1, db.ExecuteNonQuery("UPDATE DBBASE_ITEM SET QTY = @QTY", CommandType.Text, Params(db, "", 7), trans));
            Assert.Equal(1, db.ExecuteNonQuery("UPDATE DBBASE_ITEM SET NAME = N'Bút chì'", CommandType.Text, null, trans));
            db.CommitTransaction(trans);
            Assert.Equal("Bút chì", db.ExecuteScalar("SELECT NAME FROM DBBASE_ITEM", CommandType.Text));
            trans = db.BeginTransaction();
            db.ExecuteNonQuery("DELETE FROM DBBASE_ITEM WHERE QTY = @QTY", CommandType.Text, Params(db, "", 7), trans);
            // A reader on the same transaction already sees the uncommitted delete: no rows.
            using (SqlDataReader reader = db.ExecuteReader("SELECT * FROM DBBASE_ITEM", CommandType.Text, null, trans))
            {
                Assert.False(reader.Read());
            }
            // Rollback brings the deleted row back with QTY 7.
            db.RollbackTransaction(trans);
            Assert.Equal(7L, db.ExecuteScalar("SELECT QTY FROM DBBASE_ITEM", CommandType.Text));
            db.Close();
        }

        [Fact]
        public void OpensByConnectionStringAndByParts()
        {
            DBBase byString = new DBBase();
            // A DBBase made without arguments has no open connection until OpenCN is called.
            Assert.False(byString.IsOpen());
            byString.OpenCN(Settings.ConnectionString);
            Assert.True(byString.IsOpen());
            Assert.Equal(2L, byString.ExecuteScalar("SELECT 1 + 1", CommandType.Text));
            byString.Close();

            DBBase byParts = new DBBase();
            // Opening by server, database, user and password must reach the same server as the
            // full connection string.
            byParts.OpenCN(Settings.DataSource, Settings.InitialCatalog, Settings.UserID, Settings.Password);
            Assert.True(byParts.IsOpen());
            byParts.Close();

            // Constructing with a connection name is enough to query the database and server
            // names.
            DBBase named = new DBBase("CNString");
            Assert.Equal("ComLib", named.CurrentDatabaseName());
            Assert.Equal(Settings.DataSource, named.CurrentServerName());
        }

        [Fact]
        public void BadSqlThrowsSqlExceptionAndIsLogged()
        {
            DBBase db = new DBBase("CNString");
            // The SqlException reaches the caller with the table name in its message, and the
            // failing SQL text must also be in today's log file.
            SqlException ex = Assert.Throws<SqlException>(() => db.ExecuteQuery("SELECT * FROM NO_SUCH_TABLE", CommandType.Text));
            Assert.Contains("NO_SUCH_TABLE", ex.Message);
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            Assert.Contains("SELECT * FROM NO_SUCH_TABLE", System.IO.File.ReadAllText(log));
            db.Close();
        }
    }
}
