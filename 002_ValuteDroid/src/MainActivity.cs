/*
 * Android activity that hosts the Xamarin.Forms App and wires its platform services at startup.
 * OnCreate initializes Forms and loads the App. It then registers XLabs device, display and
 * network services, hands App a platform CreateService and publishes itself through Global.
 * OnDestroy removes the exception handler that OnCreate added.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace Valute.Droid
{
    /// <summary>
    /// Screen-size and orientation changes don't recreate the activity, so OnCreate and
    /// LoadApplication are not rerun on rotation.
    /// </summary>
    [Activity (Label = "@string/app_name", Icon = "@drawable/icon", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            // Forms must be initialized before LoadApplication, because App creates Forms objects.
            Xamarin.Forms.Forms.Init (this, bundle);

            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentUnhandledExceptionRaiser;

            try
            {
                LoadApplication(new App());
            }
            catch
            {
            }

            var resolverContainer = new XLabs.Ioc.SimpleContainer();
            resolverContainer.Register<XLabs.Platform.Device.IDevice>(t => XLabs.Platform.Device.AndroidDevice.CurrentDevice);
            // Display and Network are resolved through IDevice when requested, so both come from
            // AndroidDevice.CurrentDevice.
            resolverContainer.Register<XLabs.Platform.Device.IDisplay>(t => t.Resolve<XLabs.Platform.Device.IDevice>().Display);
            resolverContainer.Register<XLabs.Platform.Services.INetwork>(t => t.Resolve<XLabs.Platform.Device.IDevice>().Network);
            try
            {
                XLabs.Ioc.Resolver.SetResolver(resolverContainer.GetResolver());
            }
            catch { }


            App.SetCreateService(new Droid.Services.CreateService());

            // Set last, after App and services are in place; each new instance overwrites the
            // previous value.
            Global.MainActivity = this;
        }

        protected override void OnDestroy()
        {
            // Matches the subscription in OnCreate, so a destroyed activity's handler does not
            // stay attached to the static event.
            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironmentUnhandledExceptionRaiser;
            base.OnDestroy();
        }

        private void AndroidEnvironmentUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            // Marks every unhandled exception raised to Android as handled.
            e.Handled = true; 
        }
    }
}
