// Stand-in for Google Play Services Ads with the AdMob mediation adapter (not served here): a
// plain ad SDK. LoadAd loads at once and tells the listener; Show opens the ad; a click on the
// ad shown calls OnAdClicked, then OnAdLeftApplication.
using Android.Content;
using Android.OS;

namespace Android.Gms.Ads
{
    public class AdSize
    {
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
        public static readonly AdSize LargeBanner = new AdSize(320, 100);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public override string ToString()
        {
            return Width + "x" + Height;
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public Builder AddNetworkExtrasBundle(Java.Lang.Class adapterClass, Bundle extras)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public abstract class AdListener : Java.Lang.Object
    {
        public virtual void OnAdClicked() { }
        public virtual void OnAdClosed() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
        public virtual void OnAdLeftApplication() { }
        public virtual void OnAdLoaded() { }
        public virtual void OnAdOpened() { }
    }

    public class AdView : Android.Views.ViewGroup
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest request)
        {
            IsLoaded = true;
            AdListener?.OnAdLoaded();
        }
    }

    public class InterstitialAd : Java.Lang.Object
    {
        /// <summary>
        /// The interstitial on screen, null when none is.
        /// </summary>
        public static InterstitialAd Shown { get; private set; }

        public InterstitialAd(Context context)
        {
        }

        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest request)
        {
            IsLoaded = true;
            AdListener?.OnAdLoaded();
        }

        public void Show()
        {
            Shown = this;
            AdListener?.OnAdOpened();
        }

        /// <summary>
        /// A tap on the ad shown: the user leaves the app for the advertiser.
        /// </summary>
        public void Click()
        {
            Shown = null;
            AdListener?.OnAdClicked();
            AdListener?.OnAdLeftApplication();
        }
    }
}

namespace Google.Ads.Mediation.Admob
{
    public class AdMobAdapter : Java.Lang.Object
    {
    }
}

namespace ModernHttpClient
{
    /// <summary>
    /// Stand-in for ModernHttpClient's handler: the platform's own HttpClientHandler.
    /// </summary>
    public class NativeMessageHandler : System.Net.Http.HttpClientHandler
    {
    }
}

namespace XLabs.Platform.Device
{
    using System;
    using XLabs.Platform.Services;

    /// <summary>
    /// Stand-in for XLabs' AndroidDevice: this machine as the phone.
    /// </summary>
    public class AndroidDevice : IDevice
    {
        public static IDevice CurrentDevice { get; } = new AndroidDevice();

        public string Id
        {
            get
            {
                var machineId = "/etc/machine-id";
                return System.IO.File.Exists(machineId) ? System.IO.File.ReadAllText(machineId).Trim() : Environment.MachineName;
            }
        }

        public IDisplay Display { get; } = new AndroidDisplay();
        public INetwork Network { get; } = new AndroidNetwork();

        private class AndroidDisplay : IDisplay
        {
        }

        private class AndroidNetwork : INetwork
        {
        }
    }
}
