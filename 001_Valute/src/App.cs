/*
 * Starts the Xamarin.Forms app and keeps its shared state in static fields: currency data, service
 * references, culture-derived separators and ad settings. The constructor sets the locale, creates
 * the web service, reads the saved reference currency, and runs Inizializza to build the currency
 * list and fill MainModel. It then shows the main page inside a NavigationPage. Device and Network
 * are resolved only later, in OnStart, which also loads the settings through SettingsModel.
 * MainModel and SettingsModel are each created on first access and shared from then on.
 */
using System;
using System.Net.Http;
using XLabs.Ioc;
using XLabs.Platform.Device;
using XLabs.Platform.Services;
using Plugin.Settings;
using Valute.Entities;
using Valute.Services;
using System.Globalization;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using Valute.Resx;
using GalaSoft.MvvmLight.Messaging;
using System.Diagnostics.Contracts;

using Xamarin.Forms;

namespace Valute
{
    public class App : Application
    {
        public static DiviseEnt DiviseListEnt;
        public static IList<DivisaEnt> ElencoDivise;
        public static IWebService WebService;
        public static ICreateServices CreateService;
        public static ICloudService cloudService;
        public static INetwork Network;
        public static IDevice Device;

        public static IMonetizeService AdMobIntService;
        private static MainModel _mainModel;
        private static SettingsModel _settingsModel;
        /// <summary>
        /// Read once, when the type is initialised, from the culture current at that moment.
        /// IsNumeric removes this separator before parsing.
        /// </summary>
        public static string SeparatoreMigliaia = CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator;
        public static string SeparatoreDecimale = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        public static CultureInfo EnUsCulture = new CultureInfo("en-US");
        public static CultureInfo CurrCulture = CultureInfo.CurrentCulture;
        public static string DivisaDiRiferimento = "EUR";
        public static string DivisaDiRiferimentoA = "USD";
        /// <summary>
        /// Set to "it" for Italian cultures and to "en" for every other language.
        /// </summary>
        public static string TwoLetterLanguage = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower()=="it" ? "it" : "en";
        public static bool ConsentiNavigationBack = false;
        public static bool InterstitialVisualizzato = false;
        public static string AdMobSpaceBannerId = "ca-app-pub-0000000000000000/0000000000";
        public static string AdMobSpaceInterstitialId = "ca-app-pub-0000000000000000/0000000000";
        public static string DeviceBanner = "YOUR_TEST_DEVICE_ID";
        public static TimeZoneInfo TimeZone = TimeZoneInfo.Local;

        public static string CurrentAppVersion = "28"; 
        public static string OS = "droid";
        public static string MainDbName = "ValutePlus";

        public App()
        {
            try
            {
                L10n.SetLocale();
                // Resource strings use the culture name that the platform ILocale service returns
                // through DependencyService.
                AppResources.Culture = new CultureInfo(DependencyService.Get<ILocale>().GetCurrent());

                WebService = new WebService();

                // An empty default means no currency was saved, and Inizializza then picks one
                // from the culture. The value is read before that call so the empty check works.
                DivisaDiRiferimento = CrossSettings.Current.GetValueOrDefault("divisariferimento", "");

                // Runs before the page is built and before MainModel.Show, so the currency list
                // and the MainModel data are already filled.
                Inizializza();

                MainPage = new NavigationPage(new MainPage());

                MainModel.Show();
            }
            catch(Exception ex)
            {
            }
        }

        public static void SetCreateService(ICreateServices createService)
        {
            CreateService = createService;
        }

        public static void Inizializza()
        {

            // This only applies when no currency was saved. Example: a German device gets EUR, a
            // British device (en-GB) gets GBP, and anything else gets USD.
            if (DivisaDiRiferimento == "")
            {
                if (CurrCulture.TwoLetterISOLanguageName.ToLower() == "it" ||
                    CurrCulture.TwoLetterISOLanguageName.ToLower() == "de" ||
                    CurrCulture.TwoLetterISOLanguageName.ToLower() == "fr" ||
                    CurrCulture.TwoLetterISOLanguageName.ToLower() == "es") {
                    DivisaDiRiferimento = "EUR";
                }
                else if(CurrCulture.Name.ToLower() == "en-gb") {
                    DivisaDiRiferimento = "GBP";
                }
                else { 
                    DivisaDiRiferimento = "USD";
                }
            }

            // The second currency is USD unless the reference currency is USD itself, so the two
            // never match. For example, GBP pairs with USD, and USD pairs with EUR.
            if (DivisaDiRiferimento != "USD")
            {
                DivisaDiRiferimentoA = "USD";
            }
            else
            {
                DivisaDiRiferimentoA = "EUR";
            }

            // Builds the list from the current reference currency. MainModel is then filled in
            // this order: currencies, then favourites, then watched exchange pairs.
            DiviseListEnt = new DiviseEnt(DivisaDiRiferimento);

            ElencoDivise = DiviseListEnt.GetDivise;

            MainModel.InizializzaDivise();
            MainModel.CaricaPreferiti();
            MainModel.CreaCambiWatch();
        }

        /// <summary>
        /// Created on first read and reused after that.
        /// </summary>
        public static MainModel MainModel
        {
            get
            {
                if (_mainModel == null)
                {
                    _mainModel = new MainModel();
                }
                return _mainModel;
            }
        }

        public static SettingsModel SettingsModel
        {
            get
            {
                if (_settingsModel == null)
                {
                    _settingsModel = new SettingsModel();
                }
                return _settingsModel;
            }
        }
        /// <summary>
        /// Removes the current culture's group separator, then parses with invariant rules and
        /// NumberStyles.Any. On en-US, "1,234.5" becomes "1234.5" and returns true, while "abc"
        /// returns false. A null argument becomes an empty string, which returns false.
        /// </summary>
        public static bool IsNumeric(object Expression)
        {
            decimal default_Value;

            string strNoSeparator = Convert.ToString(Expression).Replace(SeparatoreMigliaia, "");

            return decimal.TryParse(strNoSeparator, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out default_Value);
        }

        public static bool IsTestUser()
        {
            return false;
        }

        /// <summary>
        /// Device and Network are set only here, so they stay null while the constructor runs.
        /// Because the method is async void, the settings load can finish after OnStart returns.
        /// </summary>
        protected async override void OnStart ()
		{
            Device = Resolver.Resolve<IDevice>();
            Network = Resolver.Resolve<INetwork>();
            await SettingsModel.CaricaImpostazioni();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
