using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace progSuporteTorvaDex.Tests
{
    /// <summary>
    /// Starts the stand-ins of stubs/ once for the whole run (stubs/start.sh), each with a fresh
    /// data folder, and stops them at the end.
    /// </summary>
    public class StandIns : IDisposable
    {
        public static readonly string SqlServer = "127.0.0.1," + Port("SQL_PORT", 1433);
        /// <summary>Base address of the field-work API stand-in.</summary>
        public static readonly string FieldApi = "http://127.0.0.1:" + Port("FIELD_PORT", 5080);
        public static readonly string Repo = FindRepo();
        public static readonly string Data = Path.Combine(Path.GetTempPath(), "progSuporteTorvaDex-tests-" + Process.GetCurrentProcess().Id);
        public static readonly string ExeFolder = Path.GetDirectoryName(typeof(progSuporteTorvaDex.Model.Orgao).Assembly.Location);

        public StandIns()
        {
            Directory.CreateDirectory(Data);
            Directory.CreateDirectory(Path.Combine(ExeFolder, "Logs"));
            Script("start.sh", "BDContas BDRequerim");
        }

        public void Dispose() => Script("stop.sh", "");

        /// <summary>The data folder of one stand-in, where a test puts what the service holds.</summary>
        public static string DataOf(string standIn) => Path.Combine(Data, standIn);

        /// <summary>Adds a user to the field API stand-in's usuarios.json, unless it is there.</summary>
        public static void ApiUser(string username, string password)
        {
            var usuarios = Path.Combine(DataOf("FieldApiStandIn"), "usuarios.json");
            var lista = File.Exists(usuarios) ? JArray.Parse(File.ReadAllText(usuarios)) : new JArray();
            if (lista.Any(u => (string)u["username"] == username))
                return;
            lista.Add(new JObject { ["username"] = username, ["password"] = password });
            File.WriteAllText(usuarios, lista.ToString());
        }

        /// <summary>A stand-in's port: the one stubs/start.sh is given in that variable, or its default.</summary>
        public static int Port(string variable, int standard) =>
            int.TryParse(Environment.GetEnvironmentVariable(variable), out var port) ? port : standard;

        static void Script(string name, string arguments)
        {
            var info = new ProcessStartInfo("bash", Path.Combine(Repo, "stubs", name) + " " + arguments) { UseShellExecute = false };
            info.EnvironmentVariables["STANDIN_DATA"] = Data;
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(name + " failed with exit code " + process.ExitCode);
            }
        }

        static string FindRepo()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
                dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>Runs one statement on a database through the SQL Server stand-in.</summary>
        public static int Exec(string database, string sql, params (string name, object value)[] parameters)
        {
            using (var connection = Open(database))
            using (var command = new SqlCommand(sql, connection))
            {
                foreach (var (name, value) in parameters)
                    command.Parameters.AddWithValue(name, value ?? DBNull.Value);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>The rows of a query, each as column name to value.</summary>
        public static List<Dictionary<string, object>> Query(string database, string sql)
        {
            var rows = new List<Dictionary<string, object>>();
            using (var connection = Open(database))
            using (var reader = new SqlCommand(sql, connection).ExecuteReader())
                while (reader.Read())
                {
                    var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    rows.Add(row);
                }
            return rows;
        }

        static SqlConnection Open(string database)
        {
            var connection = new SqlConnection("Data Source=" + SqlServer + "; Initial Catalog=" + database + "; User ID=sa; Password=senha;");
            connection.Open();
            return connection;
        }
    }

    [CollectionDefinition("program")]
    public class ProgramCollection : ICollectionFixture<StandIns> { }
}
