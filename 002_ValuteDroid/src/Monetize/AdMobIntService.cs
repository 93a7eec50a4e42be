/*
 * Wraps a single interstitial ad behind the monetize-service interface and turns the ad SDK's
 * callbacks into .NET events. Init must run before LoadVideo, which reads the activity it stores,
 * and LoadVideo must run before ShowVideo, which reads the listener it creates. Each LoadVideo
 * builds a fresh ad and nested listener, subscribes private handlers to the listener's events, and
 * sends the request. Those handlers set the loaded and completed flags read by VideoIsLoaded and
 * VideoIsCompleted, then re-raise the service's public events with this service as sender and null
 * arguments.
 */
using Android.Gms.Ads;
using Android.OS;
using Google.Ads.Mediation.Admob;
using System;
using System.Diagnostics;
using Valute;

namespace Valute.Droid.Monetize
{
    public class AdMobIntService : Java.Lang.Object, IMonetizeService
    {
        /// <summary>
        /// Null until Init runs; LoadVideo hands it to the InterstitialAd constructor.
        /// </summary>
        private MainActivity androidContext;

        /// <summary>
        /// Both are replaced on every LoadVideo call, so ShowVideo always acts on the most recent
        /// request.
        /// </summary>
        private InterstitialAd _ad;
        private InterstitialAdListener intlistener;
        /// <summary>
        /// Only the constructor sets these false; the handlers set them true, and no later
        /// LoadVideo call clears them.
        /// </summary>
        private Boolean videoIsLoaded = false;
        private Boolean videoIsCompleted = false;



        private Android.App.Activity currentActivity = Global.MainActivity;

        public AdMobIntService()
        {
            _ = (MainActivity)Xamarin.Forms.Forms.Context;
            videoIsCompleted = false;
            videoIsLoaded = false;
        }
        /// <summary>
        /// Admob, Unity, etc.
        /// </summary>
        public string AppId { get; set; }
        /// <summary>
        /// Id annuncio
        /// </summary>
        public string UnitId { get; set; }
        /// <summary>
        /// Se video premio o no
        /// </summary>
        public Boolean IsRewarded { get; set; }
        /// <summary>
        /// Se in test mode
        /// </summary>
        public Boolean IsTesting { get; set; }



        public void Init()
        {
            this.androidContext = (MainActivity)Xamarin.Forms.Forms.Context;

        }

        /// <summary>
        /// Load precedentemente inserito in AdRIff
        /// </summary>
        public void LoadVideo()
        {
            // Each call makes a new ad object, so a loaded ad left unshown is discarded.
            _ad = new InterstitialAd(androidContext);
            _ad.AdUnitId = UnitId;

            intlistener = new InterstitialAdListener(_ad);
            intlistener.AdVideoLoaded += AdMobListener_AdVideoLoaded;
            intlistener.OnAdFailedToReceive += AdMobListener_AdVideoFailedReceived;
            // The listener's opened event goes to the completion handler, so opening the ad sets
            // videoIsCompleted and raises AdVideoCompleted.
            intlistener.AdVideoOpened += AdMobListener_AdVideoCompleted;
            // The listener raises AdVideoClicked from OnAdLeftApplication, so leaving the app is
            // what counts as a click.
            intlistener.AdVideoClicked += AdMobListener_AdVideoClicked;

            // The listener is attached before LoadAd so the load and failure callbacks of this
            // request reach it.
            _ad.AdListener = intlistener;

            var extras = new Bundle();
            extras.PutBoolean("_noRefresh", true);



            var adapter = new AdMobAdapter();


            // The extras bundle is keyed to the AdMob adapter's Java class, so it applies to that
            // network only.
            var b = new AdRequest.Builder().AddNetworkExtrasBundle(adapter.Class, extras);


            if (App.IsTestUser() == true)
            {
                b.AddTestDevice("YOUR_TEST_DEVICE_ID");
            }

            _ad.LoadAd(b.Build());

        }

        /// <summary>
        /// Show del precedentemente caricato
        /// </summary>
        public void ShowVideo()
        {
            // If the ad hasn't finished loading, nothing is shown and no event is raised; the
            // caller has to try again later.
            if (intlistener.AdIsLoaded() == true)
            {
                intlistener.ShowAd();
            }
        }


        private void AdMobListener_AdVideoLoaded(object sender, EventArgs e)
        {
            videoIsLoaded = true;
            // The null check skips raising when nothing has subscribed; the arguments passed are
            // null, so subscribers must not read them.
            if (this.AdVideoLoaded != null)
            {
                this.AdVideoLoaded(this, null);
            }

        }
        public event EventHandler<EventArgs> AdVideoLoaded;

        private void AdMobListener_AdVideoFailedReceived(object sender, EventArgs e)
        {
            if (this.AdVideoFailedReceived != null)
            {
                this.AdVideoFailedReceived(this, null);
            }

        }

        public event EventHandler<EventArgs> AdVideoFailedReceived;

        private void AdMobListener_AdVideoCompleted(object sender, EventArgs e)
        {
            videoIsCompleted = true;
            if (this.AdVideoCompleted != null)
            {
                this.AdVideoCompleted(this, null);
            }
        }

        public event EventHandler<EventArgs> AdVideoCompleted;

        private void AdMobListener_AdVideoNotCompleted(object sender, EventArgs e)
        {
            if (this.AdVideoNotCompleted != null)
            {
                this.AdVideoNotCompleted(this, null);
            }
        }

        public event EventHandler<EventArgs> AdVideoNotCompleted;

        private void AdMobListener_AdVideoClicked(object sender, EventArgs e)
        {
            if (this.AdVideoClicked != null)
            {
                this.AdVideoClicked(this, null);
            }
        }

        public event EventHandler<EventArgs> AdVideoClicked;

        /// <summary>
        /// Video caricato
        /// </summary>
        public Boolean VideoIsLoaded
        {
            get
            {
                return (videoIsLoaded);
            }

        }

        /// <summary>
        /// Video letto
        /// </summary>
        public Boolean VideoIsCompleted
        {
            get
            {
                return (videoIsCompleted);
            }

        }



        /// <summary>
        /// Adapts AdListener's overridden callbacks to .NET events and holds the ad so ShowAd and
        /// AdIsLoaded can check its IsLoaded state.
        /// </summary>
        public class InterstitialAdListener : global::Android.Gms.Ads.AdListener
        {
            private readonly InterstitialAd _ad;
            public InterstitialAdListener(InterstitialAd ad)
            {
                _ad = ad;
            }

            public override void OnAdLoaded()
            {
                base.OnAdLoaded();

                if (this.AdVideoLoaded != null)
                {
                    this.AdVideoLoaded(this, new EventArgs());
                }

            }
            public event EventHandler<EventArgs> AdVideoLoaded;





            public void ShowAd()
            {
                if (_ad.IsLoaded)
                {
                    _ad.Show();
                }
            }

            public Boolean AdIsLoaded()
            {
                if (_ad.IsLoaded)
                {
                    return (true);
                }
                else
                {
                    return (false);
                }
            }



            /// <summary>
            /// The error code is dropped, so subscribers learn only that loading failed; the base
            /// method isn't called here.
            /// </summary>
            public override void OnAdFailedToLoad(int errorCode)
            {
                if (this.OnAdFailedToReceive != null)
                {
                    this.OnAdFailedToReceive(this, new EventArgs());
                }
            }
            public event EventHandler<EventArgs> OnAdFailedToReceive;



            public override void OnAdOpened()
            {
                base.OnAdOpened();

                if (this.AdVideoOpened != null)
                {
                    this.AdVideoOpened(this, new EventArgs());
                }
            }

            public event EventHandler<EventArgs> AdVideoOpened;

            public override void OnAdLeftApplication()
            {
                base.OnAdLeftApplication();

                if (this.AdVideoClicked != null)
                {
                    this.AdVideoClicked(this, new EventArgs());
                }
            }

            public event EventHandler<EventArgs> AdVideoClicked;




        }




    }
}
