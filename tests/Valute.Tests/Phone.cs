using System.Diagnostics;
using System.Globalization;
using Servers;
using Xunit;

namespace Valute.Tests
{
    /// <summary>
    /// The stand-in servers on a free port, with rates for the days before today: EUR-based
    /// USD 1.10 (falling by 0.001 a day into the past), GBP 0.80, JPY 160; a few days and one
    /// older date.
    /// </summary>
    public static class TestServers
    {
        private static readonly Lazy<StandInServers> servers = new Lazy<StandInServers>(() =>
        {
            var csv = Path.Combine(Path.GetTempPath(), "valute-rates-" + Guid.NewGuid().ToString("N") + ".csv");
            var rows = new List<string> { "date,USD,GBP,JPY" };
            foreach (var k in new[] { 400, 40, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 })
                rows.Add(DateTime.Today.AddDays(-k).ToString("yyyy-MM-dd") + "," + (1.10m - 0.001m * k).ToString(CultureInfo.InvariantCulture) + ",0.80,160");
            File.WriteAllLines(csv, rows);
            var s = new StandInServers(csv);
            s.Start(0);
            return s;
        });

        public static StandInServers Servers
        {
            get { return servers.Value; }
        }
    }

    /// <summary>
    /// Runs the stand-in phone as its own process, as a user starts it, with its own settings file:
    /// the touches go to its standard input and its screens come back.
    /// </summary>
    public class Phone
    {
        public string SettingsFile { get; } = Path.Combine(Path.GetTempPath(), "valute-settings-" + Guid.NewGuid().ToString("N") + ".json");
        public string Lang { get; set; } = "C.UTF-8";
        public string RatesUrl { get; set; } = TestServers.Servers.BaseUrl;

        /// <summary>
        /// Starts the app, types the touches and quits; returns everything the screen showed.
        /// </summary>
        public string Run(params string[] touches)
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "AndroidDevice.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            info.Environment["LANG"] = Lang;
            info.Environment["LC_ALL"] = Lang;
            info.Environment["VALUTE_SETTINGS_FILE"] = SettingsFile;
            info.Environment["VALUTE_RATES_URL"] = RatesUrl;
            info.Environment["VALUTE_PARSE_URL"] = TestServers.Servers.BaseUrl + "/classes/";
            using (var process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                foreach (var touch in touches)
                    process.StandardInput.WriteLine(touch);
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                Assert.True(process.WaitForExit(120000), "the phone did not stop");
                var text = output.Result;
                var end = text.LastIndexOf("> quit");
                return end < 0 ? text : text.Substring(0, end);
            }
        }

        /// <summary>
        /// The last screen of a run.
        /// </summary>
        public string Last(params string[] touches)
        {
            var output = Run(touches);
            var last = output.LastIndexOf("\n> ");
            return last < 0 ? output : output.Substring(output.IndexOf('\n', last + 3) + 1);
        }

        public string Setting(string key)
        {
            var settings = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(SettingsFile));
            return (string)settings[key];
        }
    }
}
