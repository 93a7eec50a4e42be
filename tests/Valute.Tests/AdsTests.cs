/*
 * Checks the app's advertising by running the Phone process. A banner appears on the screens, and
 * a later start shows an interstitial, which an Italian-language device first announces with an
 * alert. A click on the interstitial hides the banners and stores, in the settings file, when the
 * pause ends.
 */
using System.Globalization;
using Xunit;

namespace Valute.Tests
{
    public class AdsTests
    {
        private const string Banner = "banner ca-app-pub-0000000000000000/0000000000 320x50: loaded";

        [Fact]
        public void EachTabShowsItsBannerWithTheAppsUnit()
        {
            var output = new Phone().Run("tab 0", "tab 1");
            // The output holds three screens, the start and one after each touch, and three
            // banners are expected among them.
            Assert.Equal(3, output.Split(Banner).Length - 1);
        }

        [Fact]
        public void TheInterstitialSkipsTheFirstRunAsksOnItalianDevicesAndAClickHidesTheBanners()
        {
            var phone = new Phone { Lang = "it_IT.UTF-8" };
            Assert.DoesNotContain("interstitial", phone.Run());

            // Splitting on each touch's echoed "> " puts the start screen in part 0 and the screen
            // after touch n in part n.
            var screens = phone.Run("answer Ok", "adclick").Split("\n> ");
            Assert.Contains("alert Valute Plus: Guarda il prossimo annuncio e i banner spariranno per 2 giorni. [Ok]", screens[0]);
            Assert.Contains("interstitial ca-app-pub-0000000000000000/0000000000: shown", screens[1]);
            Assert.DoesNotContain("banner", screens[2]);
            // The stored time is expected about 48 hours after now, matching the alert's 2 days.
            var pausa = DateTime.Parse(phone.Setting("dataultimoadvideo"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) - DateTime.Now;
            Assert.InRange(pausa.TotalHours, 47, 48);

            var next = phone.Run();
            Assert.DoesNotContain("alert", next);
            Assert.DoesNotContain("interstitial", next);
            Assert.Contains(Banner, next);
        }

        [Fact]
        public void AfterAnAskTheNextAskWaitsFourHours()
        {
            var phone = new Phone();
            phone.Run();
            // The runs follow one another at once, so the third start falls well inside the four
            // hours after the second start's interstitial.
            var asked = phone.Run();
            Assert.DoesNotContain("alert", asked);
            Assert.Contains("interstitial ca-app-pub-0000000000000000/0000000000: shown", asked);
            Assert.DoesNotContain("interstitial", phone.Run());
        }
    }
}
