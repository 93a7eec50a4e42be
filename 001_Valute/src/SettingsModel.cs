using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Plugin.Settings;
using Valute.Entities;

namespace Valute
{
    /// <summary>
    /// The settings read at each start and the settings page's state.
    /// </summary>
    public class SettingsModel : ViewModelBase
    {
        private int _divisaRiferimentoIndex = -1;

        public DiviseAvailable Divise { get; } = new DiviseAvailable();

        /// <summary>
        /// Choosing a currency saves it as "divisariferimento" and rebuilds the app's lists for it.
        /// </summary>
        public int DivisaRiferimentoIndex
        {
            get { return _divisaRiferimentoIndex; }
            set
            {
                if (!Set(ref _divisaRiferimentoIndex, value) || value < 0)
                    return;
                var codice = Divise[value].Codice;
                CrossSettings.Current.AddOrUpdateValue("divisariferimento", codice);
                App.DivisaDiRiferimento = codice;
                App.Inizializza();
            }
        }

        /// <summary>
        /// Counts this start and loads the installation's settings into Impostazioni.
        /// </summary>
        public async Task CaricaImpostazioni()
        {
            Impostazioni.NumEsecuzioni = CrossSettings.Current.GetValueOrDefault("numesecuzioni", 0) + 1;
            CrossSettings.Current.AddOrUpdateValue("numesecuzioni", Impostazioni.NumEsecuzioni);

            Impostazioni.InstallationId = CrossSettings.Current.GetValueOrDefault("installationid", "");
            if (Impostazioni.InstallationId == "")
            {
                Impostazioni.InstallationId = Guid.NewGuid().ToString();
                CrossSettings.Current.AddOrUpdateValue("installationid", Impostazioni.InstallationId);
            }

            Impostazioni.DeviceId = App.Device.Id;
            Impostazioni.UserName = CrossSettings.Current.GetValueOrDefault("username", "");
        }

        public void Show()
        {
            _divisaRiferimentoIndex = Divise.GetIndexFromCodice(App.DivisaDiRiferimento);
            RaisePropertyChanged(nameof(DivisaRiferimentoIndex));
        }
    }
}
