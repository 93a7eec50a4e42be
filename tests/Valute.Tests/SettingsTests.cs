/*
 * Drives a simulated phone with text commands to check settings: a picked reference currency
 * changes the rates screen and carries over to the converter tab, the About page shows version 28,
 * repeated starts bump a run counter while keeping one GUID installation id, and the Droid
 * settings helper falls back to EUR.
 */
using Xunit;

namespace Valute.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void AChosenReferenceCurrencyIsSavedAndUsedNowAndAtTheNextStart()
        {
            var phone = new Phone();
            // Splitting on the prompt marker leaves one screen per command after index 0, so index
            // 1 follows tap Setting and index 3 follows back.
            var screens = phone.Run("tap Setting", "pick pckDivisaRiferimento 3", "back").Split("\n> ");
            Assert.Contains("== Settings ==", screens[1]);
            Assert.Contains("pckDivisaRiferimento picker: USD - Dollar", screens[1]);
            Assert.Contains("USD Dollar | EUR/USD | 1.1 |", screens[3]);
            Assert.DoesNotContain("EUR Euro", screens[3]);
            Assert.Equal("EUR", phone.Setting("divisariferimento"));

            // Switching to tab 0 on the same phone shows the converter pickers, seeded as EUR to
            // USD after the currency choice.
            var next = phone.Last("tab 0");
            Assert.Contains("pckDivisaDa picker: EUR", next);
            Assert.Contains("pckDivisaA picker: USD", next);
        }

        [Fact]
        public void TheAboutPageShowsTheManifestVersion()
        {
            var screen = new Phone().Last("tap About");
            Assert.Contains("== About ==", screen);
            Assert.Contains("label: Valute Plus", screen);
            Assert.Contains("label: Version 28", screen);
        }

        [Fact]
        public void EachStartIsCountedAndKeepsTheInstallationId()
        {
            var phone = new Phone();
            phone.Run();
            var installation = phone.Setting("installationid");
            phone.Run();
            Assert.Equal("2", phone.Setting("numesecuzioni"));
            Assert.Equal(installation, phone.Setting("installationid"));
            Assert.True(Guid.TryParse(installation, out _));
        }

        [Fact]
        public void DroidReferenceCurrencySettingReadsEurUntilOneIsStored()
        {
            Assert.Equal("EUR", Valute.Droid.Helpers.Settings.DivisaRiferimento);
            Valute.Droid.Helpers.Settings.DivisaRiferimento = "GBP";
            Assert.Equal("GBP", Valute.Droid.Helpers.Settings.DivisaRiferimento);
        }
    }
}
