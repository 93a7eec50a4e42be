// Stand-in for Mono.Android (there is no Android here): the Android types that the Droid head
// uses, doing their work on this machine. Activities are created and run by the stand-in device.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public static class Application
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        /// <summary>
        /// The activity on screen; the stand-in device reads it.
        /// </summary>
        public static Activity Foreground { get; private set; }

        /// <summary>
        /// Creates the activity and runs its lifecycle as Android does when it is started.
        /// </summary>
        public static Activity Launch(Type type)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            // Application.Context becomes the first activity launched, where Android supplies an
            // application object separate from any activity.
            if (Application.Context == null)
                Application.Context = activity;
            Foreground = activity;
            activity.OnCreate(null);
            // OnStart is skipped here when OnCreate launched another activity, where Android would
            // still start this one; no OnResume is called.
            if (Foreground == activity)
                activity.OnStart();
            return activity;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Runs the new activity's lifecycle inside this call, whereas Android's StartActivity
        /// returns first and creates the activity later on the main thread.
        /// </summary>
        public void StartActivity(Type type)
        {
            Launch(type);
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public PackageManager PackageManager { get; } = new PackageManager();

        public string PackageName
        {
            get { return PackageManager.Manifest.Root.Attribute("package").Value; }
        }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        float GetFloat(string key, float defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        bool Commit();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public class PackageInfo
    {
        public int VersionCode { get; set; }
    }

    public class PackageManager
    {
        /// <summary>
        /// The app's Properties/AndroidManifest.xml, copied beside its assembly.
        /// </summary>
        internal XDocument Manifest
        {
            get { return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")); }
        }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var root = Manifest.Root;
            if (root.Attribute("package").Value != packageName)
                throw new InvalidOperationException("NameNotFoundException: " + packageName);
            return new PackageInfo
            {
                VersionCode = int.Parse(root.Attribute(android + "versionCode").Value)
            };
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void PutBoolean(string key, bool value)
        {
            values[key] = value;
        }
    }

    public static class Process
    {
        public static int MyPid()
        {
            return Environment.ProcessId;
        }

        /// <summary>
        /// Ends the process, as it ends the app on a phone.
        /// </summary>
        public static void KillProcess(int pid)
        {
            Console.Out.Flush();
            if (pid == MyPid())
                Environment.Exit(0);
            System.Diagnostics.Process.GetProcessById(pid).Kill();
        }
    }

    /// <summary>
    /// The main (UI) thread: runs posted work one item at a time, and is the
    /// SynchronizationContext of await continuations started on it.
    /// </summary>
    public sealed class Looper
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private int pending;
        private int waiting;
        private Thread thread;

        public static Looper MainLooper { get; } = new Looper();

        public bool IsCurrentThread
        {
            get { return Thread.CurrentThread == thread; }
        }

        /// <summary>
        /// True when no work is queued and every async void handler started on it that is still
        /// running waits for the user (an open alert).
        /// </summary>
        public bool IsIdle
        {
            get { return queue.Count == 0 && Volatile.Read(ref pending) <= Volatile.Read(ref waiting); }
        }

        /// <summary>
        /// Counts the work that waits for the user: +1 when an alert opens, -1 when it is answered.
        /// </summary>
        internal void WaitingForUser(int change)
        {
            Interlocked.Add(ref waiting, change);
        }

        public void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            });
        }

        /// <summary>
        /// Starts the loop on a thread of its own.
        /// </summary>
        public void Start()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // A failing action is only logged and the loop goes on, while on Android an
                    // uncaught main-thread exception ends the app.
                    Console.Error.WriteLine("main thread: " + ex);
                }
            }
        }

        private sealed class LooperContext : SynchronizationContext
        {
            private readonly Looper looper;

            public LooperContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                looper.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (looper.IsCurrentThread)
                    d(state);
                else
                    looper.Run(() => d(state));
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref looper.pending);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref looper.pending);
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }

        /// <summary>
        /// Runs the action on the main thread and waits for it.
        /// </summary>
        public void Run(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            var done = new ManualResetEventSlim();
            Exception error = null;
            Post(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                done.Set();
            });
            done.Wait();
            if (error != null)
                throw new AggregateException(error);
        }

        /// <summary>
        /// Waits until the main thread has stayed idle for a short while, or the timeout passes.
        /// </summary>
        public bool WaitIdle(TimeSpan timeout)
        {
            var start = DateTime.UtcNow;
            var idleSince = DateTime.MaxValue;
            while (DateTime.UtcNow - start < timeout)
            {
                Thread.Sleep(20);
                if (!IsIdle)
                    idleSince = DateTime.MaxValue;
                else if (idleSince == DateTime.MaxValue)
                    idleSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - idleSince > TimeSpan.FromMilliseconds(400))
                    return true;
            }
            return false;
        }
    }
}

namespace Android.Runtime
{
    public class RaiseThrowableEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        /// <summary>
        /// Nothing in this stub raises this event, while Xamarin.Android raises it for unhandled
        /// exceptions.
        /// </summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        /// <summary>
        /// Values live only in memory for this process, unlike Android, which keeps shared
        /// preferences in a file across restarts; every context gets this one store.
        /// </summary>
        private static readonly SharedPreferences preferences = new SharedPreferences();

        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return preferences;
        }

        /// <summary>
        /// Kept in memory; an editor's changes are applied on Commit.
        /// </summary>
        private class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();
            private readonly Dictionary<string, object> edits = new Dictionary<string, object>();

            private T Get<T>(string key, T defValue)
            {
                lock (values)
                {
                    object value;
                    return values.TryGetValue(key, out value) ? (T)value : defValue;
                }
            }

            public bool GetBoolean(string key, bool defValue) { return Get(key, defValue); }
            public long GetLong(string key, long defValue) { return Get(key, defValue); }
            public string GetString(string key, string defValue) { return Get(key, defValue); }
            public int GetInt(string key, int defValue) { return Get(key, defValue); }
            public float GetFloat(string key, float defValue) { return Get(key, defValue); }

            public ISharedPreferencesEditor Edit()
            {
                // Each Edit returns this same object, so all editors share pending changes, where
                // Android gives a new editor per call.
                return this;
            }

            private ISharedPreferencesEditor Put(string key, object value)
            {
                lock (edits)
                    edits[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, value); }
            public ISharedPreferencesEditor PutLong(string key, long value) { return Put(key, value); }
            public ISharedPreferencesEditor PutString(string key, string value) { return Put(key, value); }
            public ISharedPreferencesEditor PutInt(string key, int value) { return Put(key, value); }
            public ISharedPreferencesEditor PutFloat(string key, float value) { return Put(key, value); }

            public bool Commit()
            {
                lock (edits)
                    lock (values)
                    {
                        foreach (var edit in edits)
                            values[edit.Key] = edit.Value;
                        edits.Clear();
                    }
                return true;
            }
        }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
        }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams
        {
            public const int WrapContent = -2;

            /// <summary>
            /// Width and height are dropped, where Android's LayoutParams keeps them.
            /// </summary>
            public LayoutParams(int width, int height)
            {
            }
        }
    }
}

namespace Android.Widget
{
    public class LinearLayout
    {
        public class LayoutParams : Android.Views.ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }
}

namespace Java.Lang
{
    public class Object
    {
        public Class Class
        {
            // Returns a new, empty Class on each read, unlike Java's getClass.
            get { return new Class(); }
        }
    }

    public sealed class Class
    {
    }
}

namespace Java.Util
{
    /// <summary>
    /// The device's locale; on the stand-in the locale of this process (LANG).
    /// </summary>
    public sealed class Locale
    {
        private readonly string name;

        private Locale(string name)
        {
            this.name = name;
        }

        public static Locale Default
        {
            get { return new Locale(System.Globalization.CultureInfo.CurrentCulture.Name.Replace("-", "_")); }
        }

        public override string ToString()
        {
            return name;
        }
    }
}
