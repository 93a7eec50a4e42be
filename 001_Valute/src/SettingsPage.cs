/*
 * Builds the settings page: a label and a picker over App.SettingsModel.Divise, each entry shown
 * by CodiceDescr.
 */
using Valute.Resx;
using Xamarin.Forms;

namespace Valute
{
    public class SettingsPage : ContentPage
    {
        private Picker pckDivisaRiferimento;

        public SettingsPage()
        {
            Title = AppResources.impostazioni;
            BindingContext = App.SettingsModel;

            pckDivisaRiferimento = new Picker
            {
                ItemsSource = App.SettingsModel.Divise,
                ItemDisplayBinding = new Binding("CodiceDescr")
            };
            // SelectedIndex binds two-way by default, so a choice writes DivisaRiferimentoIndex,
            // which saves the code and reinitialises the app.
            pckDivisaRiferimento.SetBinding(Picker.SelectedIndexProperty, "DivisaRiferimentoIndex");

            Content = new StackLayout
            {
                Padding = 10,
                Children =
                {
                    new Label { Text = AppResources.divisariferimento },
                    pckDivisaRiferimento
                }
            };
        }
    }
}
