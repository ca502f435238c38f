// Stand-in for Microsoft SQL Server used to run the program here (SQL Server can't run on this machine).
// Usage: dotnet SqlServerStandIn.dll --data <folder> [--port 1433] [--run <DbName>=<script.sql> ...] [--verbose]
// Listens on 127.0.0.1, speaks TDS 7.4 (no TLS, MARS via MS-SMP) and runs the statements on SQLite,
// one file <folder>/<DbName>.db per database.
// --run scripts: batches are separated by lines holding only GO (any case); inside a batch the statements
// are split the same way as a client batch (at ';' or where a new statement keyword starts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            string data = null;
            int port = 1433;
            var runs = new List<(string db, string file)>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": data = args[++i]; break;
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--verbose": Engine.Verbose = true; break;
                    case "--run":
                        {
                            string v = args[++i];
                            int eq = v.IndexOf('=');
                            if (eq <= 0) { Console.Error.WriteLine("--run expects <DbName>=<script.sql>"); return 2; }
                            runs.Add((v.Substring(0, eq), v.Substring(eq + 1)));
                            break;
                        }
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            if (data == null) { Console.Error.WriteLine("usage: SqlServerStandIn --data <folder> [--port 1433] [--run <DbName>=<script.sql> ...]"); return 2; }
            Directory.CreateDirectory(data);
            Engine.Folder = Path.GetFullPath(data);

            foreach (var (db, file) in runs) RunScript(db, file);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            Console.Out.Flush();
            while (true)
            {
                var c = listener.AcceptTcpClient();
                var conn = new TdsConnection(c);
                new Thread(conn.Run) { IsBackground = true }.Start();
            }
        }

        static void RunScript(string db, string file)
        {
            var s = new Session();
            lock (Engine.Lock) { s.Database = s.LoginDatabase = Engine.CanonicalName(db); Engine.Get(s.Database); }
            string text = File.ReadAllText(file, Encoding.UTF8);
            var batches = Regex.Split(text, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            int errors = 0;
            foreach (var b in batches)
            {
                if (b.Trim().Length == 0) continue;
                foreach (var o in Engine.ExecuteBatch(s, b, null))
                {
                    if (o.Kind == "ERROR") { errors++; Console.Error.WriteLine($"{file}: error {o.ErrNumber}: {o.ErrMessage}"); }
                }
            }
            Console.Error.WriteLine($"ran {file} on {s.Database}: {errors} error(s)");
        }
    }
}
