/*
 * Holds app-wide static values: stored coordinates that start at 0, culture objects captured when
 * the type is initialised, and the separators. It also has a numeric check that removes the group
 * separator before an invariant parse.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Valute.Resx;

namespace Valute
{
    public static class Global
    {
        public static double Latitude = 0;
        public static double Longitude = 0;

        public static bool IsNumeric(object Expression)
        {
            decimal default_Value;

            // Follows the same steps as App.IsNumeric, but uses this class's SeparatoreMigliaia.
            string strNoSeparator = System.Convert.ToString(Expression).Replace(SeparatoreMigliaia,"");

            return decimal.TryParse(strNoSeparator, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out default_Value);
        }

        public static CultureInfo CurrentCulture = CultureInfo.CurrentCulture;
        public static CultureInfo EnUsCulture = new CultureInfo("en-US");
        public static string TwoLetterLanguage = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "it" ? "it" : "en";
        /// <summary>
        /// Taken from the currency decimal separator, while App takes its SeparatoreDecimale from
        /// the number decimal separator.
        /// </summary>
        public static string SeparatoreDecimale = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
        public static string SeparatoreMigliaia = CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator;

        public static bool Localizzazione = true;
    }
}
