/*
 * Process-wide static slot for an Activity; MainActivity.OnCreate stores itself here, replacing
 * any earlier value.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Valute.Droid
{
    public class Global
    {
        private static Activity _mainActivity;
        public static Activity MainActivity
        {
            get { return _mainActivity; }
            set { _mainActivity = value; }
        }
    }
}
