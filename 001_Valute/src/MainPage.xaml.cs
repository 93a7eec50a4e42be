/*
 * The main tabbed page of a currency app, bound to the shared App.MainModel, which also gets a
 * reference back to the page. The constructor opens the third tab, wires the pickers, period
 * buttons, list selection and four toolbar items, adds an ad banner to each of three containers,
 * and refreshes rates whenever the page appears. AggiornaDatiAsync is the common refresh path: the
 * model refreshes rates, then on the main thread either shows a no-connection alert or reloads
 * values, chart and conversion. The file also holds a XAML translate extension and an L10n helper
 * that reads AppResources strings for the device locale.
 */
using Plugin.Settings;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading.Tasks;
using Syncfusion.SfChart.XForms;
using Valute.Entities;
using Valute.Resx;
using Valute.UserControl;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valute
{
    public partial class MainPage : TabbedPage
    {
        /// <summary>
        /// Same instance as App.MainModel, so the code below uses the field and App.MainModel
        /// interchangeably.
        /// </summary>
        private MainModel _model;
        /// <summary>
        /// Created on first open and reused, so each later push shows the same page instance.
        /// </summary>
        private SettingsPage _settingPage;
        private AboutPage _aboutPage;

        public MainPage()
        {
            InitializeComponent();
            _model = App.MainModel;
            BindingContext = _model;
            // Gives the model a way back to this page; AdMobIntService_AdVideoLoaded shows its
            // alert through App.MainModel.View.
            App.MainModel.View = this;
            // Opens on the third child tab, so the XAML must declare at least three children.
            CurrentPage = Children[2];

            CurrentPageChanged += CurrentPageChangedEvent;
            // All six period buttons share one handler, which tells them apart by the button's
            // ClassId.
            btnCambiaPeriodo_5g.Clicked += btnCambiaPeriodo_click;
            btnCambiaPeriodo_1m.Clicked += btnCambiaPeriodo_click;
            btnCambiaPeriodo_3m.Clicked += btnCambiaPeriodo_click;
            btnCambiaPeriodo_6m.Clicked += btnCambiaPeriodo_click;
            btnCambiaPeriodo_1y.Clicked += btnCambiaPeriodo_click;
            btnCambiaPeriodo_5y.Clicked += btnCambiaPeriodo_click;
            listViewElencoValori.ItemSelected += ItemSelected_Click;
            btnGraficoCambi.Clicked += btnGraficoCambi_Click;
            btnElencoValori.Clicked += btnElencoValori_Click;
            pckDivisaDa.SelectedIndexChanged += PckDivisaDa_SelectedIndexChanged;
            pckDivisaA.SelectedIndexChanged += PckDivisaA_SelectedIndexChanged;

            var toolbarinvert = new ToolbarItem()
            {
                Text = "Invert",
                Icon = "change.png"
            };
            // Dims the page and runs two busy indicators only while the model swaps the source and
            // target currencies.
            toolbarinvert.Activated += async (object sender, EventArgs e) =>
            {
                this.Opacity = 0.3;
                busyIndicator1.IsRunning = true;
                busyIndicator2.IsRunning = true;
                await _model.InvertiDivise();
                busyIndicator1.IsRunning = false;
                busyIndicator2.IsRunning = false;
                this.Opacity = 1;
            };

            var toolbarRefresh = new ToolbarItem()
            {
                Text = "Refresh",
                Icon = "refresh.png"
            };
            toolbarRefresh.Activated += async (object sender, EventArgs e) =>
            {
                this.Opacity = 0.3;
                busyIndicator1.IsRunning = true;
                busyIndicator2.IsRunning = true;
                busyIndicator3.IsRunning = true;
                // AggiornaDatiAsync hands its final steps to BeginInvokeOnMainThread, so this
                // await ends once the rate refresh returns, not when chart and conversion are
                // rebuilt.
                await AggiornaDatiAsync();
                busyIndicator1.IsRunning = false;
                busyIndicator2.IsRunning = false;
                busyIndicator3.IsRunning = false;
                this.Opacity = 1;
            };

            var toolbarSetting = new ToolbarItem()
            {
                Text = "Setting",
                Icon = "impostazioni.png"
            };
            toolbarSetting.Activated += (object sender, EventArgs e) =>
            {
                ApriImpostazioni();
            };

            var toolbarAbout = new ToolbarItem()
            {
                Text = "About",
                Icon = "about.png"
            };
            toolbarAbout.Activated += (object sender, EventArgs e) =>
            {
                ApriAbout();
            };

            ToolbarItems.Add(toolbarinvert);
            ToolbarItems.Add(toolbarRefresh);
            ToolbarItems.Add(toolbarSetting);
            ToolbarItems.Add(toolbarAbout);

            // Each tab gets its own ad view; AdMobIntService_AdVideoClicked hides all three
            // containers together.
            CustomAdView addView1 = new CustomAdView();
            bannerPage1.Children.Add(addView1);

            CustomAdView addView2 = new CustomAdView();
            bannerPage2.Children.Add(addView2);

            CustomAdView addView3 = new CustomAdView();
            bannerPage3.Children.Add(addView3);

            // Appearing fires again when the page is shown after settings or about is popped, so
            // rates are refreshed each time.
            this.Appearing += MainPage_Appearing;
        }

        private async void PckDivisaA_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The new picker index is stored in the model before the full refresh, so that refresh
            // works with the chosen currency.
            _model.ElencoValuteAIndex = pckDivisaA.SelectedIndex;
            await AggiornaDatiAsync();
        }

        private async void PckDivisaDa_SelectedIndexChanged(object sender, EventArgs e)
        {
            _model.ElencoValuteDaIndex = pckDivisaDa.SelectedIndex;
            await AggiornaDatiAsync();
        }

        private async void MainPage_Appearing(object sender, EventArgs e)
        {
            // Turns off plain back navigation so OnBackButtonPressed asks before quitting.
            App.ConsentiNavigationBack = false;
            await AggiornaDatiAsync();
            // The stored date is two days after the last ad click; loading continues only once it
            // is in the past or on the device matching App.DeviceBanner. Example: a click on day 1
            // at 10:00 stores day 3 at 10:00, so appearing on day 2 returns here.
            var dt = CrossSettings.Current.GetValueOrDefault<DateTime>("dataultimoadvideo", DateTime.MinValue);
            if (!(dt.CompareTo(DateTime.Now) < 0 || Impostazioni.DeviceId == App.DeviceBanner))
                return;
            var dt2 = CrossSettings.Current.GetValueOrDefault<DateTime>("dataultimarichiestaadvideo", DateTime.MinValue);
            // Second gate: at least four hours since the last shown video. Example: shown at
            // 09:00, appearing at 12:00 gives 13:00, not earlier than now, so it returns.
            if (!(dt2.AddHours(4).CompareTo(DateTime.Now) < 0 || Impostazioni.DeviceId == App.DeviceBanner))
                return;
            // A new service is created and subscribed each time both gates pass; AppId and UnitId
            // get the same value.
            App.AdMobIntService = App.CreateService.AdMobIntService();
            App.AdMobIntService.AppId = App.AdMobSpaceInterstitialId;
            App.AdMobIntService.UnitId = App.AdMobSpaceInterstitialId;
            App.AdMobIntService.IsTesting = false;
            App.AdMobIntService.Init();
            App.AdMobIntService.AdVideoLoaded += AdMobIntService_AdVideoLoaded;
            App.AdMobIntService.LoadVideo();
        }

        /// <summary>
        /// Runs once a video has loaded; the click handler is attached here, so clicks are tracked
        /// only for loaded videos.
        /// </summary>
        private async void AdMobIntService_AdVideoLoaded(object sender, EventArgs e)
        {
            App.AdMobIntService.AdVideoClicked += AdMobIntService_AdVideoClicked;
            // On the first run (execution count 1 or lower) the loaded video is not shown and no
            // request date is stored.
            if (Impostazioni.NumEsecuzioni <= 1)
                return;
            if (App.TwoLetterLanguage == "it" && Impostazioni.DeviceId != App.DeviceBanner)
            {
                // Italian-language devices other than the banner device first see a notice whose
                // placeholder becomes "2", matching the two days added on a click.
                await App.MainModel.View.DisplayAlert(AppResources.appname, AppResources.richiestavideoadmobint_ngiorni.Replace("<numgiorni>", "2"), "Ok");
            }
            // Storing the show time feeds the four-hour gate in MainPage_Appearing.
            CrossSettings.Current.AddOrUpdateValue<DateTime>("dataultimarichiestaadvideo", DateTime.Now);
            App.AdMobIntService.ShowVideo();
        }

        private void AdMobIntService_AdVideoClicked(object sender, EventArgs e)
        {
            // Detaches itself, so one video counts only a single click.
            App.AdMobIntService.AdVideoClicked -= AdMobIntService_AdVideoClicked;
            // Pushes the next allowed ad date two days ahead and hides the three banner containers
            // on this page.
            CrossSettings.Current.AddOrUpdateValue<DateTime>("dataultimoadvideo", DateTime.Now.AddDays(2));
            bannerPage1.IsVisible = false;
            bannerPage2.IsVisible = false;
            bannerPage3.IsVisible = false;
        }

        private void BtnElencoValori_Clicked(object sender, EventArgs e)
        {
        }

        private async void ApriImpostazioni()
        {
            // The settings model is prepared before the page is pushed, so the reused page shows
            // current values.
            App.SettingsModel.Show();

            if (_settingPage == null)
            {
                _settingPage = new SettingsPage();
            }

            await Navigation.PushAsync(_settingPage);
        }

        private async void ApriAbout()
        {
            if (_aboutPage == null)
            {
                _aboutPage = new AboutPage();
            }

            await Navigation.PushAsync(_aboutPage);
        }

        private async void CurrentPageChangedEvent(object sender, EventArgs e)
        {
            var titlepage = CurrentPage.ClassId;
            if (titlepage == "converti")
            {
            }
            else if (titlepage == "graficocambi")
            {
            }
            else if (titlepage == "elenco")
            {
            }
        }

        /// <summary>
        /// Dims the list and converter tabs and starts indicators 1 and 3; RefreshCambiWatch
        /// returns false when rates could not be refreshed. Each branch restores opacity and
        /// indicators only after its own work on the main thread.
        /// </summary>
        public async Task AggiornaDatiAsync()
        {
            busyIndicator3.IsRunning = true;
            busyIndicator1.IsRunning = true;
            this.pageElenco.Opacity = 0.3;
            this.pageConverti.Opacity = 0.3;
            var res = await _model.RefreshCambiWatch();
            if (!res)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The second argument is not used by Localize, so a missing key yields
                    // whatever GetString returns.
                    var nointernet = L10n.Localize("nointernet", "nointernet");
                    await DisplayAlert("Valute Plus", nointernet, "Ok");
                    this.pageElenco.Opacity = 1;
                    this.pageConverti.Opacity = 1;
                    busyIndicator3.IsRunning = false;
                    busyIndicator1.IsRunning = false;
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Single-currency values, chart and converted value are rebuilt in this order
                    // after a successful refresh.
                    await _model.RecuperaValoriSingolaDivisa();
                    await _model.CreaChartValuta();
                    _model.CalcolaValoreConvertito();
                    this.pageElenco.Opacity = 1;
                    this.pageConverti.Opacity = 1;
                    busyIndicator3.IsRunning = false;
                    busyIndicator1.IsRunning = false;
                });
            }
        }

        /// <summary>
        /// Sets the chart's vertical range from the model's minimum and maximum price, formats
        /// values with two decimals and dates with the app culture's short pattern; the casts
        /// expect a numeric secondary axis and a date-time primary axis.
        /// </summary>
        public void AggiornaGrafico()
        {
            (Chart.SecondaryAxis as NumericalAxis).Minimum = (double)App.MainModel.PrezzoMinimo.Value;
            (Chart.SecondaryAxis as NumericalAxis).Maximum = (double)App.MainModel.PrezzoMassimo.Value;
            (Chart.SecondaryAxis as NumericalAxis).LabelStyle.LabelFormat = "#0.00";
            (Chart.PrimaryAxis as DateTimeAxis).LabelStyle.LabelFormat = App.CurrCulture.DateTimeFormat.ShortDatePattern;
            // The data source is assigned after the axes are configured.
            Chart.Series[0].ItemsSource = App.MainModel.ValoreCambiList;
        }

        /// <summary>
        /// Dims the graph tab, then starts a task that is not awaited, so the handler returns at
        /// once.
        /// </summary>
        private async void btnCambiaPeriodo_click(object sender, EventArgs e)
        {
            busyIndicator2.IsRunning = true;
            this.pageGrafico.Opacity = 0.3;

            Task.Factory.StartNew(async () => await btnCambiaPeriodo_click2(sender, e));
        }

        private async Task btnCambiaPeriodo_click2(object sender, EventArgs e)
        {
            // The model call and the restore of indicator and opacity are posted back to the main
            // thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var button = sender as Button;
                // The button's ClassId is the period key passed to the model.
                await App.MainModel.CambiaPeriodoCambi_run(button.ClassId);
                busyIndicator2.IsRunning = false;
                this.pageGrafico.Opacity = 1;
            });
        }

        private void btnConvertiDivisa_click(object sender, EventArgs e)
        {
            var menuitem = sender as MenuItem;
            // The menu item's ClassId is the command parameter.
            App.MainModel.CambiaPeriodoCambiCommand.Execute(menuitem.ClassId);
        }

        private void brdPreferitiAdd_Click(object sender, EventArgs e)
        {
            // The tapped image's ClassId carries the key of the favourite to add.
            var ctrl = sender as Image;
            var item = ctrl.ClassId;
            _model.AggiungiCambioPreferitoCommand.Execute(item);
        }

        private void brdPreferitiRemove_Click(object sender, EventArgs e)
        {
            // As in brdPreferitiAdd_Click, the image's ClassId names the favourite to remove.
            var ctrl = sender as Image;
            var item = ctrl.ClassId;
            _model.RimuoviCambioPreferitoCommand.Execute(item);
        }

        private void btnGraficoCambi_Click(object sender, EventArgs e)
        {
            _model.VisualizzaGraficoCommand.Execute(null);
        }

        private void btnElencoValori_Click(object sender, EventArgs e)
        {
            _model.VisualizzaElencoValoriCommand.Execute(null);
        }

        private async void ItemSelected_Click(object sender, EventArgs e)
        {
            // Rows carrying Intestazione are headers, not currency rows.
            var item = (CambioItem)listViewElencoValori.SelectedItem;
            // No selection, or a header row that does not stand for a currency, does nothing.
            if (item == null || item.Intestazione)
            {
                return;
            }

            _model.IsRunning = true;
            _model.IsEnabled = true;
            _model.OpacityValue = 0.3;
            // Pairs the app's reference currency with the selected row's target currency, then
            // rebuilds the chart and conversion for that pair.
            _model.InizializzaDivise(App.DivisaDiRiferimento, item.DivisaA);
            await _model.CreaChartValuta();
            _model.CalcolaValoreConvertito();
            // Ends with the graph tab selected.
            base.SelectedItem = pageElenco;
            base.SelectedItem = pageGrafico;
            _model.IsRunning = false;
            _model.IsEnabled = false;
            _model.OpacityValue = 1;
        }

        /// <summary>
        /// When plain back is disallowed, returns true to consume the press and asks for
        /// confirmation; the answer arrives later on the main thread.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (!App.ConsentiNavigationBack)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var answer = await DisplayAlert(AppResources.appname, AppResources.confermauscita, AppResources.si, AppResources.no);
                    if (answer)
                    {
                        await closeApp();
                    }
                });
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }

        /// <summary>
        /// Scale and fade are started without being awaited and any exception from starting them is
        /// swallowed, so CloseApp follows immediately.
        /// </summary>
        private async Task closeApp()
        {
            try
            {
                this.ScaleTo(0.25, 350);
                this.FadeTo(0, 350);
            }
            catch { }

            App.CreateService.AndroidServices().CloseApp();
        }
    }

    /// <summary>
    /// Markup extension whose Text is the resource key; a null Text gives null, otherwise the
    /// localized string with Text as both key and comment.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return null;

            return L10n.Localize(Text, Text);
        }
    }

    /// <summary>
    /// Localization helpers that rely on a platform ILocale service registered with
    /// DependencyService.
    /// </summary>
    public class L10n
    {
        /// <summary>
        /// Imposta la locale per il dispositivo dove è in esecuzione l'app
        /// </summary>
        public static void SetLocale()
        {
            DependencyService.Get<ILocale>().SetLocale();
        }

        /// <summary>
        /// Restituisce la locale (es. en-US) per il dispositivo dove è in esecuzione l'app
        /// </summary>
        public static string Locale()
        {
            return DependencyService.Get<ILocale>().GetCurrent();
        }

        /// <summary>
        /// Restituisce il testo localizzato in base alla culture del dispositivo dove è in esecuzione l'app
        /// </summary>
        /// <example>
        /// var text = L10n.Localize("textId", "text non presente nelle risorse");
        /// </example>
        /// <param name="key">chiave usata per cercare il testo localizzato nei file di risorse</param>
        /// <param name="comment">comment</param>
        public static string Localize(string key, string comment)
        {
            // The locale string, such as en-US, becomes the lookup culture; a name CultureInfo
            // does not recognise throws.
            var lang = Locale();
            // A new ResourceManager is built on each call for the AppResources base name in this
            // assembly.
            var resmgr = new ResourceManager("Valute.Resx.AppResources", typeof(L10n).GetTypeInfo().Assembly);
            var invoker = new CultureInfo(lang);

            // GetString falls back through parent cultures to the neutral resources and returns
            // null when no culture holds the key.
            var translated = resmgr.GetString(key, invoker);
            return translated;
        }
    }
}
