using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using LanneviaServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.VisualStudio.TestTools.UnitTesting;

[assembly: DoNotParallelize]

namespace FieldServiceApp.Tests
{
    /// <summary>
    /// Runs the app as the device stand-in does (a new process: MainActivity.OnCreate, then commands on standard input)
    /// against the server stand-in on a free loopback port.
    /// </summary>
    [TestClass]
    public static class AppRun
    {
        /// <summary>
        /// The server and BaseUrl are set once per test assembly, so every test class shares this
        /// one server.
        /// </summary>
        static WebApplication _server;
        /// <summary>
        /// Every data folder made by NewDevice, so cleanup can delete them all.
        /// </summary>
        static readonly System.Collections.Generic.List<string> Devices = new System.Collections.Generic.List<string>();

        public static string BaseUrl { get; private set; }

        /// <summary>The company code that points the app at the server stand-in.</summary>
        public static string CompanyCode => "DEVELOPMENT" + new Uri(BaseUrl).Authority;

        public static Store Store => _server.Services.GetRequiredService<Store>();

        /// <summary>
        /// Port 0 asks for any free port; BaseUrl takes the address Program.Start returns, not the
        /// one passed in.
        /// </summary>
        [AssemblyInitialize]
        public static void StartServer(TestContext context) => (_server, BaseUrl) = Program.Start("http://127.0.0.1:0");

        [AssemblyCleanup]
        public static void StopServer()
        {
            // A folder that cannot be deleted (IOException) is left in the temp folder rather than
            // failing cleanup.
            _server.StopAsync().Wait();
            foreach (var device in Devices)
                try { Directory.Delete(device, true); } catch (IOException) { }
        }

        /// <summary>A new, empty data folder (a clean device).</summary>
        public static string NewDevice()
        {
            var dir = Path.Combine(Path.GetTempPath(), "fsa-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Devices.Add(dir);
            return dir;
        }

        /// <summary>A copy of a device's data folder (databases and preferences).</summary>
        public static string CopyDevice(string device)
        {
            var copy = NewDevice();
            // Only the files at the top of the folder are copied; subfolders are not.
            foreach (var file in Directory.GetFiles(device))
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            return copy;
        }

        /// <summary>
        /// Starts the app on the device with this data folder, plays the steps, quits; returns all it printed.
        /// A step is a command, or an <see cref="Action"/> that runs (at the server) once the device has done the commands before it.
        /// </summary>
        public static string Run(string device, params object[] steps) => RunAs("Phone", device, steps);

        /// <summary>As <see cref="Run"/>, on a device of another idiom (Phone, Tablet).</summary>
        public static string RunAs(string idiom, string device, params object[] steps)
        {
            // Device.dll must sit in the test output folder beside this assembly.
            var start = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "Device.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = device,
            };
            // The data folder is both the working directory and FSA_DATA_DIR; FSA_IDIOM carries
            // the idiom name.
            start.Environment["FSA_DATA_DIR"] = device;
            start.Environment["FSA_IDIOM"] = idiom;
            var output = new StringBuilder();
            using var process = Process.Start(start)!;
            // Both handlers run on other threads, so output is only touched under its lock; the
            // null Data sent at end of stream adds an empty line.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // quit always ends the steps, so the app is told to leave even when the caller does
            // not say so.
            foreach (var step in steps.Append("quit"))
            {
                if (step is string command)
                {
                    process.StandardInput.WriteLine(command);
                    continue;
                }
                // the device echoes a command once it has done the ones before it
                var mark = "show " + Guid.NewGuid().ToString("N");
                process.StandardInput.WriteLine(mark);
                // Polls every 100 ms for up to 3 minutes; if the echo never comes, the action
                // still runs once the wait is over.
                for (var wait = Stopwatch.StartNew(); wait.Elapsed < TimeSpan.FromMinutes(3); Thread.Sleep(100))
                    lock (output) if (output.ToString().Contains("> " + mark)) break;
                ((Action)step)();
            }
            process.StandardInput.Close();
            // 180000 ms is 3 minutes before the whole process tree is killed.
            if (!process.WaitForExit(180000)) process.Kill(true);
            // The wait without a timeout also lets the asynchronous readers reach end of stream,
            // so no late line is lost.
            process.WaitForExit();
            lock (output) return output.ToString();
        }

        /// <summary>Notes the server's records, links, attachments and passwords; the action returned puts them back, for the other tests that share the server.</summary>
        public static Action KeepServer()
        {
            var recs = Store.Recs.ToList();
            // Each record's values are copied because tests change V in place; the lists keep the
            // same record objects, so only V, list membership and passwords are put back, not
            // tokens or other user fields.
            var values = recs.Select(r => (r, new Dictionary<string, string>(r.V))).ToList();
            var links = Store.Links.ToList();
            var attachments = Store.Attachments.ToList();
            var passwords = Store.Users.Select(u => (u, u.Password)).ToList();
            return () =>
            {
                foreach (var (rec, v) in values) rec.V = v;
                Store.Recs.Clear();
                Store.Recs.AddRange(recs);
                Store.Links.Clear();
                Store.Links.AddRange(links);
                Store.Attachments.Clear();
                Store.Attachments.AddRange(attachments);
                foreach (var (user, password) in passwords) user.Password = password;
            };
        }

        /// <summary>Runs the test, then puts the server back (<see cref="KeepServer"/>).</summary>
        public static void Restoring(Action test)
        {
            var restore = KeepServer();
            // The restore runs even when an assertion throws, so a failed test still leaves the
            // server as it found it.
            try { test(); }
            finally { restore(); }
        }

        /// <summary>
        /// One prepared device per rememberPassword value, made on first use; a plain Dictionary is
        /// enough because the assembly runs tests one at a time (DoNotParallelize).
        /// </summary>
        static readonly Dictionary<bool, string> Prepared = new Dictionary<bool, string>();

        /// <summary>A device on which the seed user has logged in (password remembered or not) and downloaded the database.</summary>
        public static string Downloaded(bool rememberPassword = true)
        {
            if (!Prepared.TryGetValue(rememberPassword, out var device))
            {
                Prepared[rememberPassword] = device = NewDevice();
                var remember = rememberPassword ? new[] { "toggle Remember password" } : new string[0];
                // The toggle goes after the three typed fields and before tap Login; answer YES
                // accepts the first download.
                Run(device, Login().Take(3).Concat(remember).Concat(Login().Skip(3)).Append("answer YES").ToArray());
            }
            // Callers always get a copy, so no test changes the prepared device.
            return CopyDevice(device);
        }

        /// <summary>What was printed after the last command (the screen at the end).</summary>
        public static string Last(string output)
        {
            // Command echoes start a line with "> "; with no echo at all the whole output is
            // returned.
            var i = output.LastIndexOf("\n> ", StringComparison.Ordinal);
            return i < 0 ? output : output.Substring(i);
        }

        /// <summary>The commands that log the seed user in from the Login screen.</summary>
        public static string[] Login(string password = "Contoso#2024") =>
            new[] { "type Company " + CompanyCode, "type Username scarter", "type Password " + password, "tap Login" };
    }
}
