/*
 * Drives the main page through the Phone process and checks its values against the test rates. For
 * a USD reference on the latest day, 1 USD is 1/1.10 EUR, 0.80/1.10 GBP and 160/1.10 JPY. Each new
 * Phone starts from a fresh settings file, and a second run of the same Phone starts with what the
 * first one saved.
 */
using Xunit;

namespace Valute.Tests
{
    public class MainPageTests
    {
        [Fact]
        public void RatesListQuotesEachCurrencyAsItsPairReadsUnderZoneHeaders()
        {
            var screen = new Phone().Run();

            // USD reference: EUR/USD and GBP/USD are inverted pairs, USD/JPY is not; rounded to
            // each pair's precision.
            Assert.Contains("0: Europe", screen);
            // 1 USD is 0.909091 EUR, and the pair reads EUR/USD, so it is shown inverted as
            // 1.10000; GBP likewise gives 1.10/0.80 = 1.37500.
            Assert.Contains("EUR Euro | EUR/USD | 1.10000 |", screen);
            Assert.Contains("GBP British pound | GBP/USD | 1.37500 |", screen);
            // USD/JPY is not inverted: 160/1.10 = 145.4545, rounded to JPY's three places.
            Assert.Contains("JPY Yen Japanese | USD/JPY | 145.455 |", screen);
            Assert.DoesNotContain("USD Dollar", screen);
            Assert.True(screen.IndexOf(": America") < screen.IndexOf(": Asia") && screen.IndexOf(": Asia") < screen.IndexOf(": Oceania"));
        }

        [Fact]
        public void AFavouriteComesFirstAndIsKeptAcrossStarts()
        {
            var phone = new Phone();
            var added = phone.Last("tap GBP 3");
            Assert.Contains("0: Favourites", added);
            Assert.Contains("1: Uk_flag.png | GBP British pound | GBP/USD | 1.37500 | preferiti_remove.png", added);

            // The second run starts with the favourite saved by the first; tapping GBP again
            // removes it, and Europe's header returns to row 0.
            var screens = phone.Run("tap GBP 1").Split("\n> ");
            Assert.Contains("1: Uk_flag.png | GBP", screens[0]);
            Assert.DoesNotContain("Favourites", screens[1]);
            Assert.Contains("0: Europe", screens[1]);
        }

        [Fact]
        public void TappingARowSetsThePairAndOpensTheChart()
        {
            var phone = new Phone();
            // Row 0 is a zone header, so tapping it leaves the Rates tab open.
            var header = phone.Last("row listViewElencoValori 0");
            Assert.Contains("[Rates]", header);

            var chart = phone.Last("row listViewElencoValori 3");
            Assert.Contains("tabs: Converter | [Chart] | Rates", chart);
            // GBP per USD over the rows for days 9 to 0 gives 0.80/1.10 = 0.727273 today and
            // 0.80/1.091 = 0.733272 nine days back; the axis spans the lowest and highest.
            Assert.Contains("Chart chart: 10 points, axis 0.727273 .. 0.733272\n", chart);
            var converter = phone.Last("row listViewElencoValori 3", "tab 0");
            Assert.Contains("pckDivisaA picker: GBP", converter);
            // This is 1 USD in GBP, 0.727273, rounded to four places.
            Assert.Contains("lblValoreConvertito label: 0.7273\n", converter);
        }

        [Fact]
        public void TheConverterMultipliesANumberAndGivesNoValueForText()
        {
            var phone = new Phone();
            var output = phone.Run("tab 0", "type txtImporto 10", "type txtImporto abc");
            var screens = output.Split("\n> ");
            // Before typing, the converter shows 0.9091 EUR for USD; 10 gives 9.0909, and text
            // leaves the label empty.
            Assert.Contains("lblValoreConvertito label: 0.9091", screens[1]);
            Assert.Contains("lblValoreConvertito label: 9.0909", screens[2]);
            Assert.Contains("lblValoreConvertito label: \n", screens[3]);
        }

        [Fact]
        public void InvertSwapsThePairAndRecomputes()
        {
            var screen = new Phone().Last("tab 0", "tap Invert");
            Assert.Contains("pckDivisaDa picker: EUR", screen);
            Assert.Contains("pckDivisaA picker: USD", screen);
            // Swapped to EUR to USD, the same amount gives 1.1.
            Assert.Contains("lblValoreConvertito label: 1.1\n", screen);
        }

        [Fact]
        public void EachPeriodButtonLoadsItsHistory()
        {
            var output = new Phone().Run("tab 1", "tap 5g", "tap 1y", "tap 5y");
            var screens = output.Split("\n> ");
            // EUR per USD is 1/USD, so today gives 1/1.10 = 0.909091. The default view reaches
            // back to day 9, where 1/1.091 = 0.91659, and 5g reaches day 5, where 1/1.095 =
            // 0.913242.
            Assert.Contains("Chart chart: 10 points, axis 0.909091 .. 0.91659\n", screens[1]);
            Assert.Contains("Chart chart: 6 points, axis 0.909091 .. 0.913242\n", screens[2]);
            // 1y adds the row from 40 days back to the ten recent ones. 5y also adds the row from
            // 400 days back, where USD was 0.70 and 1/0.70 = 1.428571.
            Assert.Contains("Chart chart: 11 points", screens[3]);
            Assert.Contains("Chart chart: 12 points, axis 0.909091 .. 1.428571", screens[4]);
        }

        [Fact]
        public void TheTabButtonsSwitchToTheChartAndTheList()
        {
            var output = new Phone().Run("tab 0", "tap btnGraficoCambi", "tab 0", "tap btnElencoValori");
            var screens = output.Split("\n> ");
            // Part 2 is the screen after btnGraficoCambi, and part 4 the screen after
            // btnElencoValori.
            Assert.Contains("tabs: Converter | [Chart] | Rates", screens[2]);
            Assert.Contains("tabs: Converter | Chart | [Rates]", screens[4]);
        }

        [Fact]
        public void RefreshWithoutTheRatesServerShowsTheNoInternetAlert()
        {
            var phone = new Phone { RatesUrl = "http://127.0.0.1:9" };
            var output = phone.Run("answer Ok", "tap Refresh");
            var screens = output.Split("\n> ");
            // With no rates server the alert shows at start, is gone after Ok, and returns when
            // Refresh fails again.
            Assert.Contains("alert Valute Plus: The rates cannot be downloaded", screens[0]);
            Assert.DoesNotContain("alert", screens[1]);
            Assert.Contains("alert Valute Plus: The rates cannot be downloaded", screens[2]);
        }
    }
}
