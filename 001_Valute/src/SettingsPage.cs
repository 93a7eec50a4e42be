using Valute.Resx;
using Xamarin.Forms;

namespace Valute
{
    public class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            Title = AppResources.impostazioni;
            BindingContext = App.SettingsModel;

            var pckDivisaRiferimento = new Picker
            {
                ItemsSource = App.SettingsModel.Divise,
                ItemDisplayBinding = new Binding("CodiceDescr")
            };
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
