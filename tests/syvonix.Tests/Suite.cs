/*
 * Shared helpers for the integration tests: they rebuild the syvonix4 MySQL database from the
 * script in stubs, run parameterised SQL against it, and start the built tracking service, worker
 * and Xvfb programs as child processes. Every process helper drains the output it redirects and is
 * stopped through Stop on Dispose. TrackingService picks a free loopback port, writes the account
 * JSON it serves into a fresh temp folder, and blocks until the service reports it is listening.
 * Worker needs a running TrackingService and Display, whose Url and Name it passes through
 * environment variables. WorkerCollection makes one Display shared by all tests of the "workers"
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Xunit;

// Every test shares the one syvonix4 database that the programs name.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace syvonix.Tests
{
    /// <summary>
    /// The database, the stand-in tracking service and the built programs, as the tests use them.
    /// </summary>
    public static class Suite
    {
        /// <summary>
        /// The server connection string names no database, so FreshDatabase can drop and recreate
        /// syvonix4; Query appends database=syvonix4 to it.
        /// </summary>
        public const string Server = "server=localhost;uid=root;pwd=YOUR_DB_PASSWORD;";

        /// <summary>
        /// Found once when the type is initialised; every program path below is built from it.
        /// </summary>
        public static readonly string Root = FindRoot();

        // The test assembly lies in tests/syvonix.Tests/bin/<configuration>/net48.
        public static readonly string Configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\')).Parent.Name;

        /// <summary>
        /// Read once when the type is initialised, so all tests of a run share one date even if the
        /// run crosses midnight.
        /// </summary>
        public static readonly DateTime Today = DateTime.Today;

        /// <summary>
        /// Walks up from the test assembly's folder to the first ancestor holding syvonix.sln; if
        /// none holds it, Parent becomes null and the loop throws.
        /// </summary>
        private static string FindRoot()
        {
            DirectoryInfo folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "syvonix.sln")))
                folder = folder.Parent;
            return folder.FullName;
        }

        /// <summary>A new syvonix4 from stubs/syvonix4.sql: the schema and the sample account's rows.</summary>
        public static void FreshDatabase()
        {
            using (MySqlConnection connection = new MySqlConnection(Server))
            {
                connection.Open();
                // Dropping first means no table or row of an earlier test survives into the next.
                new MySqlCommand("DROP DATABASE IF EXISTS syvonix4;", connection).ExecuteNonQuery();
                // The whole script runs as one command with no database selected, so it is the
                // script that creates syvonix4 and fills it.
                new MySqlCommand(File.ReadAllText(Path.Combine(Root, "stubs", "syvonix4.sql")), connection).ExecuteNonQuery();
            }
        }

        public static DataTable Query(string sql, params object[] values)
        {
            using (MySqlConnection connection = new MySqlConnection(Server + "database=syvonix4;"))
            {
                MySqlCommand command = new MySqlCommand(sql, connection);
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                DataTable table = new DataTable();
                new MySqlDataAdapter(command).Fill(table);
                return table;
            }
        }

        /// <summary>
        /// Statements without results go through the same Fill; the empty table it returns is
        /// dropped.
        /// </summary>
        public static void Execute(string sql, params object[] values)
        {
            Query(sql, values);
        }

        /// <summary>
        /// Takes the first column of every row as text; a DBNull becomes an empty string.
        /// </summary>
        public static List<string> Column(string sql, params object[] values)
        {
            return Query(sql, values).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList();
        }

        /// <summary>Every row of every table, as text, to see that nothing was written.</summary>
        public static string Snapshot()
        {
            StringBuilder all = new StringBuilder();
            // Table names come from SHOW TABLES and are joined into the SELECT, so they cannot be
            // bound as parameters.
            foreach (string table in Column("SHOW TABLES;"))
                foreach (DataRow row in Query("SELECT * FROM " + table + ";").Rows)
                    all.AppendLine(table + ": " + string.Join("|", row.ItemArray));
            return all.ToString();
        }

        /// <summary>
        /// Polls every 250 ms and throws a TimeoutException once the limit has passed; a condition
        /// already true returns at once, and with the default of 90 s it is checked about 360 times
        /// before giving up.
        /// </summary>
        public static void WaitFor(Func<bool> done, string what, int seconds = 90)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("waited " + seconds + " s for " + what);
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Every field is a string, so whoever reads it converts the numbers; only the time and the
        /// eight-character rawInputs vary.
        /// </summary>
        public static JObject Reading(DateTime time, string rawInputs = "10000000")
        {
            return new JObject {
                { "deviceTime", time.ToString("yyyy-MM-dd HH:mm:ss") }, { "latitude", "30.72" }, { "longitude", "76.76" },
                { "speedKPH", "35" }, { "heading", "90" }, { "batteryLevel", "12.1" }, { "mileAge", "480" },
                { "displayName", "" }, { "rawInputs", rawInputs } };
        }

        public static JObject Asset(string assetCode, string assetName, params DateTime[] times)
        {
            // One reading per given time, in the order given.
            return new JObject { { "assetCode", assetCode }, { "assetName", assetName }, { "readings", new JArray(times.Select(t => Reading(t))) } };
        }

        /// <summary>The service's data: the sample account of stubs/syvonix4.sql with the given key and assets.</summary>
        public static JObject Account(string apiKey, params JObject[] assets)
        {
            return new JObject { { "accounts", new JArray(new JObject {
                { "userName", "demo" }, { "passCode", "demo123" }, { "apiKey", apiKey }, { "hostName", "DEMO-PC" },
                { "assets", new JArray(assets) } }) } };
        }

        public static Process Start(string program, string arguments, string folder, Dictionary<string, string> environment)
        {
            // The program runs under mono with its path quoted so spaces survive; standard output
            // is redirected, so the caller has to keep reading it or the child can block on a full
            // pipe.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + program + "\" " + arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // These entries are laid over the inherited environment, replacing any variable of the
            // same name.
            foreach (KeyValuePair<string, string> variable in environment)
                info.EnvironmentVariables[variable.Key] = variable.Value;
            return Process.Start(info);
        }

        public static void Stop(Process process)
        {
            // Kill only applies to a process still running; WaitForExit then makes sure it has
            // ended before the next test starts.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }

        public static string NewFolder()
        {
            // The GUID in "N" format (32 hex digits, no hyphens) gives each caller a folder of its
            // own.
            string folder = Path.Combine(Path.GetTempPath(), "syvonix-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    /// <summary>The stand-in tracking service, run on data that the test writes; it lists the actions it answered.</summary>
    public sealed class TrackingService : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// Filled from the output thread and read by the test thread, so every access takes a lock
        /// on it.
        /// </summary>
        private readonly List<string> answered = new List<string>();
        public readonly string Url;

        public TrackingService(JObject data)
        {
            string folder = Suite.NewFolder();
            // The service's working folder is this one, so the relative "data.json" in its
            // arguments resolves to this file.
            File.WriteAllText(Path.Combine(folder, "data.json"), data.ToString());
            // Binding to port 0 lets the system pick a free port; the listener is stopped again so
            // the service can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/apiKeyfunctions.php";
            string program = Path.Combine(Suite.Root, "stubs", "TrackingService", "bin", Suite.Configuration, "net48", "TrackingService.exe");
            process = Suite.Start(program, port + " data.json", folder, new Dictionary<string, string>());
            // Lines arrive on a thread-pool thread; the null that marks end of stream is skipped.
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (answered) answered.Add(e.Data); };
            process.BeginOutputReadLine();
            // Construction blocks for up to 30 s until some output line contains "listening", so
            // Url can be used as soon as the constructor returns.
            Suite.WaitFor(() => Answered.Any(line => line.Contains("listening")), "the tracking service to listen", 30);
        }

        public List<string> Answered
        {
            // Returns a copy taken under the lock, so callers can enumerate it while more lines
            // arrive.
            get { lock (answered) return answered.ToList(); }
        }

        public void Dispose()
        {
            Suite.Stop(process);
        }
    }

    /// <summary>
    /// A built worker (pelviNix or fenriTra) run as a process in a folder of its own, where its log
    /// file lands, with the settings pointing at the stand-in service and this machine.
    /// </summary>
    public sealed class Worker : IDisposable
    {
        private readonly Process process;
        private readonly string folder = Suite.NewFolder();

        public Worker(string name, TrackingService service, Display display, string language = "C")
        {
            // The executable is looked up under <Root>/<name>/bin/<configuration>/net48, so name
            // must match both the folder and the file.
            string program = Path.Combine(Suite.Root, name, "bin", Suite.Configuration, "net48", name + ".exe");
            // The environment points the worker at the service's Url, pings loopback, and draws on
            // the Xvfb display; LANG defaults to "C".
            process = Suite.Start(program, "", folder, new Dictionary<string, string> {
                { "SYVONIX_API_URL", service.Url }, { "SYVONIX_PING_HOST", "127.0.0.1" }, { "DISPLAY", display.Name }, { "LANG", language } });
            // The empty handler only drains standard output so the worker never blocks writing to
            // it.
            process.OutputDataReceived += (sender, e) => { };
            process.BeginOutputReadLine();
        }

        /// <summary>The lines of the day's log file (C:\LogError\ProgramLog...txt, a file of that name here).</summary>
        public List<string> Log
        {
            get
            {
                // Until the worker writes its log there is no such file and an empty list is
                // returned.
                string file = Directory.GetFiles(folder).FirstOrDefault(f => f.Contains("ProgramLog"));
                if (file == null) return new List<string>();
                // FileShare.ReadWrite lets the file be read while the worker still holds it open
                // for writing.
                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(stream))
                    return reader.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToList();
            }
        }

        public void Dispose()
        {
            Suite.Stop(process);
        }
    }

    /// <summary>An Xvfb display for the workers, whose Application.Run needs one under Mono.</summary>
    public sealed class Display : IDisposable
    {
        private readonly Process process;
        public readonly string Name;

        public Display()
        {
            // Range(90, 100) tries displays 90 to 189 and takes the first with neither a lock file
            // nor a socket; if all are taken, First throws.
            int number = Enumerable.Range(90, 100).First(n => !File.Exists("/tmp/.X" + n + "-lock") && !File.Exists("/tmp/.X11-unix/X" + n));
            Name = ":" + number;
            // -nolisten tcp keeps the display on its Unix socket only; standard error is
            // redirected and drained below.
            process = Process.Start(new ProcessStartInfo("Xvfb", Name + " -nolisten tcp") { UseShellExecute = false, RedirectStandardError = true });
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginErrorReadLine();
            // The socket file appears when the server accepts clients, so workers started after
            // the constructor can connect.
            Suite.WaitFor(() => File.Exists("/tmp/.X11-unix/X" + number), "Xvfb to start", 30);
        }

        public void Dispose()
        {
            Suite.Stop(process);
        }
    }

    /// <summary>
    /// Test classes marked [Collection("workers")] share one Display, created before their first
    /// test and disposed after their last.
    /// </summary>
    [CollectionDefinition("workers")]
    public class WorkerCollection : ICollectionFixture<Display>
    {
    }
}
