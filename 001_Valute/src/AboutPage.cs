/*
 * Shows the localized app name in large text above a version line that joins the localized label
 * with the version the Android service returns.
 */
using Valute.Resx;
using Xamarin.Forms;

namespace Valute
{
    public class AboutPage : ContentPage
    {
        public AboutPage()
        {
            Title = AppResources.info;
            Content = new StackLayout
            {
                Padding = 10,
                Children =
                {
                    new Label { Text = AppResources.appname, FontSize = 22 },
                    new Label { Text = AppResources.versione + " " + App.CreateService.AndroidServices().GetAppVersion() }
                }
            };
        }
    }
}
