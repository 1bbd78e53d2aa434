// A plain stand-in for SQL Server. SQL Server is not on these machines; this program listens on
// 127.0.0.1 and speaks enough TDS for System.Data.SqlClient to log in and run batches and
// procedure calls, each of which gets an empty answer (no rows, no data). No schema, no stored
// procedures, no authentication: any login is accepted.
//
// Usage: mono SqlServerStandIn.exe [port]     (port defaults to 14330)
// Connection string: Data Source=127.0.0.1,14330;User ID=x;Password=y;Initial Catalog=Net2
using System;
using System.Globalization;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public const int DefaultPort = 14330;

        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : DefaultPort;
            using (var server = new TdsServer(port))
            {
                server.Start();
                Console.WriteLine("SqlServerStandIn (a plain stand-in for SQL Server) listening on 127.0.0.1:" + server.Port);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
