/*
 * Launcher activity shown with the splash theme that immediately opens MainActivity; NoHistory
 * keeps it off the back stack.
 */
using Android.App;
using Android.OS;

namespace Valute.Droid
{
    [Activity(Label = "@string/app_name", Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            StartActivity(typeof(MainActivity));
        }
    }
}
