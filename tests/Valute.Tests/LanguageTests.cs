/*
 * Checks that the LANG and LC_ALL values passed to the phone process choose the texts and the
 * currencies. Italian gives Italian labels with EUR as the source currency; British English gives
 * GBP to USD.
 */
using Xunit;

namespace Valute.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void TheDeviceLanguageChoosesTheTextsAndTheReferenceCurrency()
        {
            // The parts are the start screen, the screen after "tab 0" and the screen after
            // "back".
            var italian = new Phone { Lang = "it_IT.UTF-8" }.Run("tab 0", "back").Split("\n> ");
            Assert.Contains("tabs: Convertitore | Grafico | [Cambi]", italian[0]);
            Assert.Contains("0: Europa", italian[0]);
            Assert.Contains("USD Dollar | EUR/USD |", italian[0]);
            Assert.Contains("label: Importo", italian[1]);
            Assert.Contains("pckDivisaDa picker: EUR", italian[1]);
            Assert.Contains("alert Valute Plus: Vuoi chiudere l'app? [Sì] [No]", italian[2]);

            // Last returns only the final screen, here the Converter after "tab 0".
            var british = new Phone { Lang = "en_GB.UTF-8" }.Last("tab 0");
            Assert.Contains("tabs: [Converter] | Chart | Rates", british);
            Assert.Contains("pckDivisaDa picker: GBP", british);
            Assert.Contains("pckDivisaA picker: USD", british);
        }
    }
}
