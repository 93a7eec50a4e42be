using System.Globalization;
using System.Threading;
using Xamarin.Forms;

[assembly: Dependency(typeof(Valute.Droid.Localize))]
namespace Valute.Droid
{
    /// <summary>
    /// The device's locale as a .NET culture name, e.g. "it-IT".
    /// </summary>
    public class Localize : ILocale
    {
        public string GetCurrent()
        {
            return Java.Util.Locale.Default.ToString().Replace("_", "-");
        }

        public void SetLocale()
        {
            var ci = new CultureInfo(GetCurrent());
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
