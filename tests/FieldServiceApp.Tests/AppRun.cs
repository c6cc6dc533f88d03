using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
        static WebApplication _server;
        static readonly System.Collections.Generic.List<string> Devices = new System.Collections.Generic.List<string>();

        public static string BaseUrl { get; private set; }

        /// <summary>The company code that points the app at the server stand-in.</summary>
        public static string CompanyCode => "DEVELOPMENT" + new Uri(BaseUrl).Authority;

        public static Store Store => _server.Services.GetRequiredService<Store>();

        [AssemblyInitialize]
        public static void StartServer(TestContext context) => (_server, BaseUrl) = Program.Start("http://127.0.0.1:0");

        [AssemblyCleanup]
        public static void StopServer()
        {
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
            foreach (var file in Directory.GetFiles(device))
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            return copy;
        }

        /// <summary>Starts the app on the device with this data folder, plays the commands, quits; returns all it printed.</summary>
        public static string Run(string device, params string[] commands) => RunAs("Phone", device, commands);

        /// <summary>As <see cref="Run"/>, on a device of another idiom (Phone, Tablet).</summary>
        public static string RunAs(string idiom, string device, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "Device.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = device,
            };
            start.Environment["FSA_DATA_DIR"] = device;
            start.Environment["FSA_IDIOM"] = idiom;
            using var process = Process.Start(start)!;
            var error = process.StandardError.ReadToEndAsync();
            foreach (var command in commands.Append("quit"))
                process.StandardInput.WriteLine(command);
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEndAsync();
            if (!process.WaitForExit(180000)) process.Kill(true);
            return output.Result + error.Result;
        }

        /// <summary>What was printed after the last command (the screen at the end).</summary>
        public static string Last(string output)
        {
            var i = output.LastIndexOf("\n> ", StringComparison.Ordinal);
            return i < 0 ? output : output.Substring(i);
        }

        /// <summary>The commands that log the seed user in from the Login screen.</summary>
        public static string[] Login(string password = "Contoso#2024") =>
            new[] { "type Company " + CompanyCode, "type Username scarter", "type Password " + password, "tap Login" };
    }
}
