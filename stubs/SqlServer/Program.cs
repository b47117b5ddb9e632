// A stand-in for SQL Server, for running QUABETO.ComLib where no SQL Server can be had: not SQL Server itself.
// Usage: mono SqlServerStandIn.exe <port> <database file>
using System;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: SqlServerStandIn.exe <port> <database file>");
                return 2;
            }
            new TdsServer(port, args[1]).Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + port + ", database " + args[1]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
