/*
 * Backs the shared CustomAdView element on Android with a native AdMob AdView. When an element is
 * attached and no native control exists yet, CreateAdView builds the view. It picks the size from
 * AdUnitSize and takes the unit id from the element, falling back to the app's banner id when that
 * id is empty. It then builds a request, using a test device for test users, attaches a
 * CallbackAdListener and starts loading. Later AdUnitId changes are pushed onto the existing
 * control with the same empty-string fallback.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Valute.UserControl;
using Android.Gms.Ads;

[assembly: ExportRenderer(typeof(CustomAdView), typeof(Valute.Droid.CustomAdViewRenderer))]
namespace Valute.Droid
{
    public class CustomAdViewRenderer : ViewRenderer<CustomAdView, AdView>
    {
        private CallbackAdListener adListener;
        /// <summary>
        /// Read once per renderer instance; it is used only where the element's AdUnitId equals the
        /// empty string, so a null id is passed through unchanged.
        /// </summary>
        readonly string adMobSpace = App.AdMobSpaceBannerId;

        public CustomAdViewRenderer(Android.Content.Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<CustomAdView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                // The native view is built only once, so a later element swap keeps the existing
                // AdView with its size and loaded ad.
                if (Control == null)
                    SetNativeControl(CreateAdView());
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only the unit id is mirrored after creation, so changing AdUnitSize later does not
            // resize the native view.
            if (e.PropertyName == "AdUnitId")
            {
                try
                {
                    Control.AdUnitId = Element.AdUnitId;
                    // Checked after assignment, so an empty id coming from the element ends up as
                    // adMobSpace.
                    if (Control.AdUnitId == "")
                        Control.AdUnitId = adMobSpace;
                }
                catch
                {
                }
            }
        }

        private AdView CreateAdView()
        {
            AdView adView = new AdView(Context);

            // For example, "medium" gives MediumRectangle and "largebanner" gives LargeBanner,
            // while any other value, including null, gives a 320x50 banner.
            switch (Element.AdUnitSize)
            {
                case "medium":
                    adView.AdSize = AdSize.MediumRectangle;
                    break;
                case "largebanner":
                    adView.AdSize = AdSize.LargeBanner;
                    break;
                default:
                    adView.AdSize = new AdSize(320,50);
                    break;
            }

            if (Element.AdUnitId == "")
                adView.AdUnitId = adMobSpace;
            else
                adView.AdUnitId = Element.AdUnitId;

            AdRequest request = null;
            // Only test users get a request that registers a test device; everyone else gets a
            // plain request.
            if (App.IsTestUser())
            {
                //Test
                request = new AdRequest.Builder().AddTestDevice("TEST_DEVICE_ID").Build();
            }
            else
            {
                //Relase
                request = new AdRequest.Builder().Build();
            }

            adView.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(
                                                                                Android.Views.ViewGroup.LayoutParams.WrapContent
                                                                                , Android.Views.ViewGroup.LayoutParams.WrapContent);

            {
                // The listener is attached before LoadAd, so callbacks from this first load reach
                // it.
                adListener = new CallbackAdListener();
                adListener.OnClicked += AdListener_OnClicked;
                adView.AdListener = adListener;
            }
            adView.LoadAd(request);
            return adView;
        }

        private void AdListener_OnClicked(object sender, EventArgs e)
        {
        }

        private void AdListener_OnAdLoaded(object sender, EventArgs e)
        {
        }
    }

    /// <summary>
    /// Re-raises AdMob's click and leave-application callbacks as the single OnClicked event.
    /// </summary>
    public class CallbackAdListener : AdListener
    {
        EventHandler<EventArgs> handler;

        public override void OnAdClicked()
        {
            if (OnClicked != null)
                OnClicked(this, new EventArgs());
        }

        public event EventHandler<EventArgs> OnClicked;

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
        }

        public override void OnAdClosed()
        {
            base.OnAdClosed();
        }

        public override void OnAdLeftApplication()
        {
            // Leaving the application also raises OnClicked, so subscribers can see it both for
            // the click and when the ad takes the user out of the app.
            base.OnAdLeftApplication();

            if (OnClicked != null)
                OnClicked(this, new EventArgs());
        }
    }
}
