/*
 * Holds the main page's state and commands. The converter pair is stored as two indexes into
 * App.ElencoDivise, and InizializzaDivise must set both before any pair work, because DivisaDa and
 * DivisaA read the list at those positions. CaricaPreferiti loads the favourites, and
 * CreaCambiWatch turns them and the cached rates into grouped rows. RefreshCambiWatch fetches
 * rates into the cache and writes them into rows already built. The converter needs
 * RecuperaValoriSingolaDivisa to fetch its rate before CalcolaValoreConvertito uses it, while
 * CreaChartValuta loads history for the current period and asks the view to redraw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Plugin.Settings;
using Valute.Entities;

namespace Valute
{
    /// <summary>
    /// State of the main page: the pair of the converter and chart (indexes into App.ElencoDivise),
    /// the favourites and the rates list.
    /// </summary>
    public class MainModel : ViewModelBase
    {
        /// <summary>
        /// -1 selects nothing; DivisaDa and DivisaA index the list with these values, so both must
        /// hold valid positions before those are read.
        /// </summary>
        private int _elencoValuteDaIndex = -1;
        private int _elencoValuteAIndex = -1;
        /// <summary>
        /// Currency codes, kept in CrossSettings under "preferiti" as one comma-joined string.
        /// </summary>
        private List<string> _preferiti = new List<string>();
        /// <summary>
        /// Latest rate per currency code, already inverted and rounded; it outlives each rebuild of
        /// CambiWatch, so new rows get the values already known.
        /// </summary>
        private readonly Dictionary<string, decimal> _valori = new Dictionary<string, decimal>();
        private ObservableCollection<CambioItem> _cambiWatch = new ObservableCollection<CambioItem>();
        private IList<ValoreCambi> _valoreCambiList = new List<ValoreCambi>();
        /// <summary>
        /// Rate of the converter pair; null until fetched or after a failed fetch, which leaves the
        /// converted value empty.
        /// </summary>
        private decimal? _cambioSingolo;
        private string _importo = "1";
        private string _valoreConvertito = "";
        /// <summary>
        /// Chart period in the form InizioPeriodo reads: a count followed by a unit letter.
        /// </summary>
        private string _periodo = "1m";
        private bool _isRunning;
        private bool _isEnabled;
        private double _opacityValue = 1;

        public MainModel()
        {
            // Each command wraps a private method; the string commands take a currency code or a
            // period as their parameter.
            AggiungiCambioPreferitoCommand = new RelayCommand<string>(AggiungiCambioPreferito);
            RimuoviCambioPreferitoCommand = new RelayCommand<string>(RimuoviCambioPreferito);
            CambiaPeriodoCambiCommand = new RelayCommand<string>(CambiaPeriodoCambi);
            VisualizzaGraficoCommand = new RelayCommand(VisualizzaGrafico);
            VisualizzaElencoValoriCommand = new RelayCommand(VisualizzaElencoValori);
        }

        /// <summary>
        /// Set from outside; VisualizzaGrafico and VisualizzaElencoValori use it without a null
        /// check, while CreaChartValuta skips the redraw when it is null.
        /// </summary>
        public MainPage View { get; set; }

        public RelayCommand<string> AggiungiCambioPreferitoCommand { get; }
        public RelayCommand<string> RimuoviCambioPreferitoCommand { get; }
        public RelayCommand<string> CambiaPeriodoCambiCommand { get; }
        public RelayCommand VisualizzaGraficoCommand { get; }
        public RelayCommand VisualizzaElencoValoriCommand { get; }

        public IList<DivisaEnt> ElencoDivise
        {
            get { return App.ElencoDivise; }
        }

        public int ElencoValuteDaIndex
        {
            get { return _elencoValuteDaIndex; }
            set { Set(ref _elencoValuteDaIndex, value); }
        }

        public int ElencoValuteAIndex
        {
            get { return _elencoValuteAIndex; }
            set { Set(ref _elencoValuteAIndex, value); }
        }

        public ObservableCollection<CambioItem> CambiWatch
        {
            get { return _cambiWatch; }
            set { Set(ref _cambiWatch, value); }
        }

        public IList<ValoreCambi> ValoreCambiList
        {
            get { return _valoreCambiList; }
            set { Set(ref _valoreCambiList, value); }
        }

        /// <summary>
        /// Set by CreaChartValuta just before it calls the view's AggiornaGrafico, without raising
        /// change notifications.
        /// </summary>
        public decimal? PrezzoMinimo { get; set; }
        public decimal? PrezzoMassimo { get; set; }

        /// <summary>
        /// The amount typed in the converter; a change recomputes the converted value.
        /// </summary>
        public string Importo
        {
            get { return _importo; }
            set
            {
                // Set returns true only when the text changed, so assigning the same amount does
                // not recompute.
                if (Set(ref _importo, value))
                    CalcolaValoreConvertito();
            }
        }

        public string ValoreConvertito
        {
            get { return _valoreConvertito; }
            set { Set(ref _valoreConvertito, value); }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            set { Set(ref _isRunning, value); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { Set(ref _isEnabled, value); }
        }

        public double OpacityValue
        {
            get { return _opacityValue; }
            set { Set(ref _opacityValue, value); }
        }

        private string DivisaDa
        {
            get { return ElencoDivise[ElencoValuteDaIndex].DivisaA; }
        }

        private string DivisaA
        {
            get { return ElencoDivise[ElencoValuteAIndex].DivisaA; }
        }

        /// <summary>
        /// Puts the model's state on the page: every binding reads it again.
        /// </summary>
        public void Show()
        {
            RaisePropertyChanged(string.Empty);
        }

        public void InizializzaDivise()
        {
            InizializzaDivise(App.DivisaDiRiferimento, App.DivisaDiRiferimentoA);
        }

        public void InizializzaDivise(string divisaDa, string divisaA)
        {
            // Raised before the indexes change, so bindings on the list read it before the new
            // positions are set.
            RaisePropertyChanged(nameof(ElencoDivise));
            ElencoValuteDaIndex = App.DiviseListEnt.GetIndexFromCodice(divisaDa);
            ElencoValuteAIndex = App.DiviseListEnt.GetIndexFromCodice(divisaA);
        }

        public void CaricaPreferiti()
        {
            var preferiti = CrossSettings.Current.GetValueOrDefault("preferiti", "");
            // An unset value gives an empty list; RemoveEmptyEntries drops blanks, so "EUR,,USD"
            // becomes EUR and USD.
            _preferiti = preferiti.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private void SalvaPreferiti()
        {
            CrossSettings.Current.AddOrUpdateValue("preferiti", string.Join(",", _preferiti));
            // Rebuilt at once so the row moves under or out of the favourites header.
            CreaCambiWatch();
        }

        private void AggiungiCambioPreferito(string codice)
        {
            // The check keeps codes unique; the save and rebuild still run when the code was
            // already present.
            if (!_preferiti.Contains(codice))
                _preferiti.Add(codice);
            SalvaPreferiti();
        }

        private void RimuoviCambioPreferito(string codice)
        {
            _preferiti.Remove(codice);
            SalvaPreferiti();
        }

        /// <summary>
        /// Builds the rates list: favourites first under their header, then the other currencies
        /// under a header per zone, in zone order. The reference currency is left out.
        /// </summary>
        public void CreaCambiWatch()
        {
            var divise = ElencoDivise.Where(d => d.DivisaA != App.DivisaDiRiferimento).ToList();
            var cambi = new ObservableCollection<CambioItem>();

            // Favourites follow the order of ElencoDivise, not the order they were added; a saved
            // code missing from the list adds no row and, alone, no header.
            var preferite = divise.Where(d => _preferiti.Contains(d.DivisaA)).ToList();
            if (preferite.Count > 0)
            {
                cambi.Add(new CambioItem { Intestazione = true, Testo = L10n.Localize("preferiti", "preferiti") });
                foreach (var divisa in preferite)
                    cambi.Add(CreaCambioItem(divisa, true));
            }

            // Rows keep ElencoDivise order inside each zone, since GroupBy keeps source order; the
            // zone's lower-case name serves as both localization key and fallback text.
            foreach (var zona in divise.Where(d => !_preferiti.Contains(d.DivisaA)).GroupBy(d => d.Zone).OrderBy(g => g.Key))
            {
                var nome = zona.Key.ToString().ToLower();
                cambi.Add(new CambioItem { Intestazione = true, Testo = L10n.Localize(nome, nome) });
                foreach (var divisa in zona)
                    cambi.Add(CreaCambioItem(divisa, false));
            }

            // The whole collection is swapped, so the list gets one property change instead of one
            // event per row.
            CambiWatch = cambi;
        }

        private CambioItem CreaCambioItem(DivisaEnt divisa, bool preferito)
        {
            decimal valore;
            return new CambioItem
            {
                DivisaA = divisa.DivisaA,
                Testo = divisa.DivisaA + " " + divisa.Description,
                DisplayName = divisa.DisplayName,
                Flag = divisa.Flag,
                Preferito = preferito,
                Valore = _valori.TryGetValue(divisa.DivisaA, out valore) ? valore : (decimal?)null
            };
        }

        /// <summary>
        /// Loads the rate of every currency of the list; the row's value reads as its DisplayName
        /// (the inverse for an inverted pair), rounded to its precision. False when the service
        /// can't be reached or gives nothing back.
        /// </summary>
        public async Task<bool> RefreshCambiWatch()
        {
            var codici = ElencoDivise.Where(d => d.DivisaA != App.DivisaDiRiferimento).Select(d => d.DivisaA).ToList();
            IList<CambioEnt> cambi;
            try
            {
                // Any exception, including a timeout, returns false and leaves the cache and rows
                // unchanged.
                cambi = await App.WebService.GetCambiAttuali(App.DivisaDiRiferimento, codici);
            }
            catch (Exception)
            {
                return false;
            }
            if (cambi == null || cambi.Count == 0)
                return false;

            foreach (var cambio in cambi)
            {
                var divisa = App.DiviseListEnt.GetElementFromCodice(cambio.Codice);
                // Unknown codes are skipped, as is a zero rate, which would make 1 / Valore divide
                // by zero for an inverted pair.
                if (divisa == null || cambio.Valore == 0)
                    continue;
                // Example: an inverted pair with rate 0.8 stores 1.25; Math.Round on decimals
                // rounds a midpoint to even, so 1.125 at precision 2 becomes 1.12.
                var valore = divisa.IsInverted ? 1 / cambio.Valore : cambio.Valore;
                _valori[cambio.Codice] = Math.Round(valore, divisa.Precision);
            }

            // Rows change in place through Valore's notification; codes absent from this response
            // keep the rate cached earlier.
            foreach (var item in CambiWatch.Where(c => !c.Intestazione && _valori.ContainsKey(c.DivisaA)))
                item.Valore = _valori[item.DivisaA];
            return true;
        }

        public async Task RecuperaValoriSingolaDivisa()
        {
            try
            {
                _cambioSingolo = await App.WebService.GetSingoloCambio(DivisaDa, DivisaA);
            }
            catch (Exception)
            {
                // With no rate, the next CalcolaValoreConvertito clears the result rather than
                // using a stale one.
                _cambioSingolo = null;
            }
        }

        /// <summary>
        /// The amount times the pair's rate; no value when the amount is not a number or there is
        /// no rate.
        /// </summary>
        public void CalcolaValoreConvertito()
        {
            decimal importo;
            // Both IsNumeric and TryParse with App.CurrCulture must accept the text. Example:
            // amount 3 at rate 0.123456 gives 0.370368, shown as 0.3704.
            if (_cambioSingolo.HasValue && App.IsNumeric(Importo) && decimal.TryParse(Importo, NumberStyles.Any, App.CurrCulture, out importo))
                ValoreConvertito = Math.Round(importo * _cambioSingolo.Value, 4).ToString(App.CurrCulture);
            else
                ValoreConvertito = "";
        }

        public async Task InvertiDivise()
        {
            // Swapping through a temporary keeps both indexes valid; the rate, the chart and the
            // converted value are then refreshed in that order for the new pair.
            var da = ElencoValuteDaIndex;
            ElencoValuteDaIndex = ElencoValuteAIndex;
            ElencoValuteAIndex = da;
            await RecuperaValoriSingolaDivisa();
            await CreaChartValuta();
            CalcolaValoreConvertito();
        }

        /// <summary>
        /// First day of a chart period: "5g" five days, "1m", "3m", "6m" months, "1y", "5y" years
        /// before dataA.
        /// </summary>
        public static DateTime InizioPeriodo(string periodo, DateTime dataA)
        {
            // The last character is the unit and the rest is the count: "5g" gives five days back
            // and "3m" three months. Any other unit, such as "y", means years. An empty or
            // one-character period, or a non-numeric count, throws.
            var quanti = int.Parse(periodo.Substring(0, periodo.Length - 1));
            switch (periodo.Substring(periodo.Length - 1))
            {
                case "g":
                    return dataA.AddDays(-quanti);
                case "m":
                    return dataA.AddMonths(-quanti);
                default:
                    return dataA.AddYears(-quanti);
            }
        }

        /// <summary>
        /// Loads the pair's history for the chosen period and redraws the chart; with no history
        /// the chart is left as it was.
        /// </summary>
        public async Task CreaChartValuta()
        {
            var dataA = DateTime.Today;
            IList<CambioEnt> storico;
            try
            {
                storico = await App.WebService.GetStoricoCambio(InizioPeriodo(_periodo, dataA), dataA, DivisaDa, DivisaA);
            }
            catch (Exception)
            {
                // A failed request keeps the previous chart and point list.
                return;
            }
            if (storico == null || storico.Count == 0)
                return;

            // Each point gets a short-date label in App.CurrCulture, keeps its date in
            // DataOriginale and carries the rate as a double.
            ValoreCambiList = storico.Select(c => new ValoreCambi(c.Data.ToString("d", App.CurrCulture), (double)c.Valore) { DataOriginale = c.Data }).ToList();
            // Min and Max need the non-empty history the check above ensures; on an empty sequence
            // they throw.
            PrezzoMinimo = storico.Min(c => c.Valore);
            PrezzoMassimo = storico.Max(c => c.Valore);
            View?.AggiornaGrafico();
        }

        public async Task CambiaPeriodoCambi_run(string periodo)
        {
            // The period is kept even when the load fails, so later chart loads use it.
            _periodo = periodo;
            await CreaChartValuta();
        }

        /// <summary>
        /// The command needs a void method; the Task version lets other callers await the same
        /// work.
        /// </summary>
        private async void CambiaPeriodoCambi(string periodo)
        {
            await CambiaPeriodoCambi_run(periodo);
        }

        private void VisualizzaGrafico()
        {
            // Switches pages by position: View must be set and have a page at Children[1];
            // VisualizzaElencoValori uses Children[2].
            View.CurrentPage = View.Children[1];
        }

        private void VisualizzaElencoValori()
        {
            View.CurrentPage = View.Children[2];
        }
    }
}
