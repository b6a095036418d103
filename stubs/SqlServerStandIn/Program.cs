// A stand-in for Microsoft SQL Server, which these machines cannot have. It speaks the part of
// TDS that the tool's SqlClient uses, on loopback, and runs the statements on SQLite. It is no
// SQL Server: just enough of one for the tool and its tests.
using System;
using System.IO;

namespace SqlServerStandIn
{
    public static class Program
    {
        /// <summary>
        /// Options: --port N (default 1433), --data FOLDER (default "data").
        /// </summary>
        public static int Main(string[] args)
        {
            int port = 1433;
            string data = "data";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": data = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            StandInServer server = new StandInServer(data);
            port = server.Start(port);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}, data in {1}", port, Path.GetFullPath(data));
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
