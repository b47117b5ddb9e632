using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComLibTests
{
    /// <summary>
    /// Starts the SQL Server stand-in once, in-process, for each connection string the tests use: a new database file each run,
    /// with the tables PRODUCT and BOOK.
    /// </summary>
    public static class StandIn
    {
        /// <summary>
        /// Runs once per test process. Deleting the database file makes each run start with empty
        /// tables.
        /// </summary>
        static StandIn()
        {
            foreach (string name in new[] { "CNString", "CNStringEx" })
            {
                string dataSource = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings[name].ConnectionString).DataSource;
                string file = Path.Combine(Path.GetTempPath(), "comlib-" + name + ".db");
                System.IO.File.Delete(file);
                // The Data Source must have the form "host,port": the port is the part after the
                // comma.
                new SqlServerStandIn.TdsServer(int.Parse(dataSource.Split(',')[1]), file).Start();
                foreach (string table in new[] { "PRODUCT", "BOOK" })
                {
                    new QUABETO.ComLib.DB.DBBase(name).ExecuteNonQuery("CREATE TABLE " + table
                        + " (ID INT IDENTITY(1,1) PRIMARY KEY, NAME NVARCHAR(200), PRICE DECIMAL(18,2), ACTIVE BIT, CREATE_DATE DATETIME)", System.Data.CommandType.Text);
                }
            }
        }

        /// <summary>
        /// The body is empty on purpose: calling Start makes the static constructor run before any
        /// database use.
        /// </summary>
        public static void Start()
        {
        }
    }
}
