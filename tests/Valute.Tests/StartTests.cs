/*
 * Starts the Android device against the test server and checks that it opens on the Rates tab,
 * with the toolbar and the server's EUR/USD rate.
 */
using System.Globalization;
using Xunit;

namespace Valute.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheAppOpensOnTheRatesTabWithTheServersRates()
        {
            // A fresh temp settings file per run keeps stored settings from earlier runs out of
            // this first start.
            Environment.SetEnvironmentVariable("VALUTE_SETTINGS_FILE", Path.Combine(Path.GetTempPath(), "valute-start-" + Guid.NewGuid().ToString("N") + ".json"));
            Environment.SetEnvironmentVariable("VALUTE_RATES_URL", TestServers.Servers.BaseUrl);
            Environment.SetEnvironmentVariable("VALUTE_PARSE_URL", TestServers.Servers.BaseUrl + "/classes/");
            // The en-US culture makes the rate print with a dot, as in 1.10000.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");

            var phone = new AndroidDevice.Phone();
            phone.Start();
            var screen = phone.Screen();

            Assert.Contains("tabs: Converter | Chart | [Rates]", screen);
            Assert.Contains("toolbar: Invert | Refresh | Setting | About", screen);
            Assert.Contains("EUR Euro | EUR/USD | 1.10000", screen);
        }
    }
}
