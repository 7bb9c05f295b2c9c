using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AndroidStandIn;
using Newtonsoft.Json;
using SQLite;

namespace CalroLix.Tests
{
    /// <summary>
    /// The phone program started as its own process, as a user starts it, with the cloud stand-in's
    /// addresses as the app's settings; commands go in on standard input, screens come back.
    /// </summary>
    public sealed class PhoneProcess : IDisposable
    {
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();
        private int read;

        public PhoneProcess(CloudService.CloudServer cloud, PhoneSettings settings = null)
        {
            Settings = settings ?? TestPhone.Settings();
            var file = Path.Combine(TestPhone.Folder(), "phone.json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(Settings));
            var start = new ProcessStartInfo("dotnet", $"\"{Program}\" \"{file}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.Environment["CALROLIX_API_URL"] = cloud.Url + "/api/";
            start.Environment["CALROLIX_FILES_URL"] = cloud.Url + "/printerconfigfiles/";
            process = Process.Start(start);
            new Thread(() =>
            {
                var buffer = new char[4096];
                int n;
                while ((n = process.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                    lock (output) output.Append(buffer, 0, n);
            }) { IsBackground = true }.Start();
            Screen = Next();
        }

        public PhoneSettings Settings { get; }

        /// <summary>The phone program in its own build folder (bin/<configuration>/net10.0), beside its own dependencies.</summary>
        private static string Program
        {
            get
            {
                var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
                var root = output;
                while (!File.Exists(Path.Combine(root.FullName, "CalroLix.sln"))) root = root.Parent;
                return Path.Combine(root.FullName, "stubs", "AndroidHost", "bin", output.Parent.Name, output.Name, "calrolix-phone.dll");
            }
        }

        /// <summary>The last screen printed, with what came before it since the previous one.</summary>
        public string Screen { get; private set; }

        public string Do(string command)
        {
            process.StandardInput.WriteLine(command);
            return Screen = Next();
        }

        /// <summary>Reads up to the next prompt: the output of one command, whole.</summary>
        private string Next()
        {
            var until = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < until)
            {
                lock (output)
                {
                    var text = output.ToString(read, output.Length - read);
                    int prompt = text.StartsWith("> ") ? 0 : text.IndexOf("\n> ", StringComparison.Ordinal) + 1;
                    if (prompt >= 0 && (prompt > 0 || text.StartsWith("> ")))
                    {
                        read += prompt + 2;
                        return text.Substring(0, prompt);
                    }
                }
                Thread.Sleep(50);
            }
            lock (output) throw new TimeoutException("The phone printed no prompt:\n" + output);
        }

        /// <summary>Shows the screen until it holds the text, up to the timeout.</summary>
        public string WaitFor(string text, int seconds = 30)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!Screen.Contains(text) && DateTime.Now < until) Do("wait 0.3");
            return Screen;
        }

        /// <summary>Acts on the numbered input whose line names the text, once it shows.</summary>
        public string Tap(string text, string verb = "tap", string value = null) => Do($"{verb} {Number(WaitFor(text), text)} {value}".TrimEnd());

        public string Type(string field, string value) => Tap(field, "type", value);

        private static string Number(string screen, string text)
        {
            var last = screen.Substring(screen.LastIndexOf("== ", StringComparison.Ordinal) is int i && i >= 0 ? i : 0);
            return Regex.Matches(last, @"\[(\d+)\] \([^)]*\) ([^\[\n]*)").Cast<Match>().FirstOrDefault(m => m.Groups[2].Value.Contains(text))?.Groups[1].Value
                ?? throw new InvalidOperationException($"No input named '{text}' on the screen:\n{last}");
        }

        /// <summary>What the printer (by default the paired ZQ310) received, waiting up to 30 seconds for the text to arrive.</summary>
        public string WaitForCapture(string text, string mac = TestPhone.PrinterMac)
        {
            var path = Path.Combine(Settings.CaptureFolder, mac.Replace(':', '-') + ".prn");
            var until = DateTime.Now.AddSeconds(30);
            string capture;
            while (!(capture = File.Exists(path) ? File.ReadAllText(path) : "").Contains(text) && DateTime.Now < until) Thread.Sleep(200);
            return capture;
        }

        /// <summary>From the main page: Labels, then the item's print preview, once its prompts show.</summary>
        public string OpenLabel(string item)
        {
            Tap("Labels");
            Tap(item);
            return WaitFor("Initials");
        }

        /// <summary>Puts a label history row for KITCHEN1, expiring tomorrow, in the app's database.</summary>
        public void AddLabelHistory(string description)
        {
            using var db = Database();
            db.Insert(new SharedClasses.Model.LabelHistory { PrimaryDescription = description, LocationCode = "KITCHEN1", ExpDate = DateTime.Now.AddDays(1), PrintDateTimestamp = DateTimeOffset.Now.ToUnixTimeSeconds() });
        }

        /// <summary>The app's database, read as the app left it.</summary>
        public SQLiteConnection Database() => new SQLiteConnection(Path.Combine(Settings.DataFolder, "PNPFlex.db3"));

        /// <summary>From the first page: location code, user and password, then the sync that follows.</summary>
        public string LogIn(string location, string user, string password)
        {
            Type("Location Code", location);
            Tap("Sync & Close");
            Type("Username", user);
            Type("Password", password);
            Tap("Execute Login");
            return WaitFor("== LinkedPrinterPage");
        }

        /// <summary>Logs in, adds the paired printer as the active one and goes to the main page.</summary>
        public void LogInWithPrinter(string location = "KITCHEN1", string user = "chef", string password = "soup123")
        {
            LogIn(location, user, password);
            Tap("+BACK");
            Tap("ZQ310");
            Tap("Save");
            WaitFor("printsettings ZQ310");
            Tap("home");
            WaitFor("== MainPage");
        }

        public void Dispose()
        {
            try
            {
                process.StandardInput.WriteLine("quit");
                if (!process.WaitForExit(5000)) process.Kill(true);
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
        }
    }
}
