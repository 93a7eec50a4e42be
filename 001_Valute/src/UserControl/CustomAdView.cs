using Xamarin.Forms;

namespace Valute.UserControl
{
    /// <summary>
    /// An ad banner, drawn by each platform's renderer. An empty AdUnitId means the app's banner
    /// unit (App.AdMobSpaceBannerId).
    /// </summary>
    public class CustomAdView : View
    {
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(nameof(AdUnitId), typeof(string), typeof(CustomAdView), "");

        public static readonly BindableProperty AdUnitSizeProperty = BindableProperty.Create(nameof(AdUnitSize), typeof(string), typeof(CustomAdView), "");

        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }

        public string AdUnitSize
        {
            get { return (string)GetValue(AdUnitSizeProperty); }
            set { SetValue(AdUnitSizeProperty, value); }
        }
    }
}
