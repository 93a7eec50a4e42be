// Stand-in for the Android platform of Xamarin.Forms (Xamarin.Forms.Platform.Android, not served
// here): Forms.Init sets Forms up as the real platform does, FormsApplicationActivity shows the
// app's pages (platform enabled, Appearing, a renderer for each [ExportRenderer] element, alerts
// kept until answered), and ViewRenderer runs a renderer's element lifecycle.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;
            Device.PlatformServices = new AndroidPlatformServices();
            // Always Phone here, whereas Xamarin.Forms on Android chooses Tablet when the smallest
            // screen width is at least 600 dp.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                // Empty here, so keys looked up from Device.Styles find nothing; Xamarin.Forms on
                // Android fills this dictionary with the platform's text styles.
                return new ResourceDictionary();
            }
        }

        private class AndroidTicker : Ticker
        {
            private Timer timer;

            protected override void EnableTimer()
            {
                timer = new Timer(_ => Looper.MainLooper.Post(() => SendSignals(16)), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        private class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired
            {
                get { return !Looper.MainLooper.IsCurrentThread; }
            }

            public OSAppTheme RequestedTheme
            {
                // Always Light here, whereas the real platform reads the night mode from the UI
                // configuration.
                get { return OSAppTheme.Light; }
            }

            public string RuntimePlatform
            {
                get { return Device.Android; }
            }

            public void BeginInvokeOnMainThread(Action action)
            {
                Looper.MainLooper.Post(action);
            }

            public Ticker CreateTicker()
            {
                return new AndroidTicker();
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                // Ignores targetElementType and useOldSizes; the real platform uses both to choose
                // a size.
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Large: return 22;
                    default: return 18;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                return await new HttpClient().GetStreamAsync(uri, cancellationToken);
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                // Throws here, whereas the real platform returns the app's isolated storage.
                throw new NotSupportedException();
            }

            /// <summary>
            /// Does nothing here; the real platform opens the URI in an activity that Android
            /// chooses.
            /// </summary>
            public void OpenUriAction(Uri uri)
            {
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Looper.MainLooper.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            public void QuitApplication()
            {
                global::Android.OS.Process.KillProcess(global::Android.OS.Process.MyPid());
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Always a zero size here, whereas the real platform measures the element's native
                // view.
                return new SizeRequest(new Size(0, 0));
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TElement, TNativeView> : IVisualElementRenderer
        where TElement : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(global::Android.Content.Context context)
        {
            Context = context;
        }

        protected global::Android.Content.Context Context { get; }
        public TElement Element { get; private set; }
        public TNativeView Control { get; private set; }

        global::Android.Views.View IVisualElementRenderer.View
        {
            // Null until SetNativeControl runs; a real ViewRenderer is itself an Android view that
            // holds the control as a child.
            get { return Control; }
        }

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public static class Platform
    {
        private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            IVisualElementRenderer renderer;
            return renderers.TryGetValue(element, out renderer) ? renderer : null;
        }

        /// <summary>
        /// Enables the element and its children for the platform, and gives each one whose type
        /// has an [ExportRenderer] its renderer.
        /// </summary>
        internal static void Render(Element element, global::Android.Content.Context context)
        {
            var visual = element as VisualElement;
            if (visual != null)
            {
                visual.IsPlatformEnabled = true;
                // Only types with a registered handler get a renderer here, whereas Xamarin.Forms
                // on Android gives every visual element one, including default renderers.
                if (GetRenderer(visual) == null && Registrar.Registered.GetHandlerType(visual.GetType()) != null)
                {
                    var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(visual, context);
                    if (renderer != null)
                    {
                        renderers.Add(visual, renderer);
                        renderer.SetElement(visual);
                    }
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Render(child, context);
        }
    }

    public class FormsApplicationActivity : global::Android.App.Activity
    {
        private readonly List<AlertArguments> alerts = new List<AlertArguments>();

        public Application Application { get; private set; }

        /// <summary>
        /// The alerts shown and not yet answered, the newest last.
        /// </summary>
        public IReadOnlyList<AlertArguments> Alerts
        {
            get { return alerts; }
        }

        protected void LoadApplication(Application application)
        {
            Application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
            {
                alerts.Add(args);
                Looper.MainLooper.WaitingForUser(1);
            });
        }

        /// <summary>
        /// Presses a button of the newest alert and closes it.
        /// </summary>
        public bool Answer(string text)
        {
            var alert = alerts.LastOrDefault();
            if (alert == null || (text != alert.Accept && text != alert.Cancel))
                return false;
            alerts.Remove(alert);
            Looper.MainLooper.WaitingForUser(-1);
            alert.SetResult(text == alert.Accept);
            return true;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (Application == null)
                return;
            Application.SendStart();
            var main = Application.MainPage;
            if (main == null)
                return;
            var navigation = main as NavigationPage;
            if (navigation != null)
            {
                navigation.Pushed += (s, e) => Show(e.Page);
                navigation.Popped += (s, e) =>
                {
                    e.Page.SendDisappearing();
                    navigation.CurrentPage.SendAppearing();
                };
            }
            Show(main);
        }

        private void Show(Page page)
        {
            Platform.Render(page, this);
            page.SendAppearing();
        }
    }
}
