// The stand-in phone (there is no Android device here): starts the app's launcher activity as
// Android does, runs one main thread, prints the page on top as text and takes typed touches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Gms.Ads;
using Android.OS;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidDevice
{
    public class Phone
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Starts the activity with MainLauncher = true of the app's assembly.
        /// </summary>
        public void Start(string appAssembly = "ValuteDroid")
        {
            // Takes the first type marked MainLauncher and throws if there is none, whereas
            // Android starts the launcher activity named in the app manifest.
            var launcher = Assembly.Load(appAssembly).GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Looper.MainLooper.Start();
            Looper.MainLooper.Run(() => Android.App.Activity.Launch(launcher));
            Looper.MainLooper.WaitIdle(Timeout);
        }

        /// <summary>
        /// Runs one typed touch on the main thread and waits until the app is idle; false when the
        /// app is closed.
        /// </summary>
        public bool Command(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0] == "show")
                return true;
            if (parts[0] == "quit")
                return false;
            var open = true;
            Looper.MainLooper.Run(() => open = Touch(parts));
            Looper.MainLooper.WaitIdle(Timeout);
            return open;
        }

        private static FormsApplicationActivity Activity
        {
            get { return (FormsApplicationActivity)Android.App.Activity.Foreground; }
        }

        private static Page Top
        {
            get
            {
                var page = Activity.Application.MainPage;
                var navigation = page as NavigationPage;
                return navigation != null ? navigation.CurrentPage : page;
            }
        }

        private static Page Content
        {
            get
            {
                var tabbed = Top as TabbedPage;
                return tabbed != null ? tabbed.CurrentPage : Top;
            }
        }

        private bool Touch(string[] parts)
        {
            var arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "tab":
                    var tabbed = (TabbedPage)Top;
                    tabbed.CurrentPage = tabbed.Children[int.Parse(arg)];
                    break;
                case "tap":
                    Tap(arg, parts.Length > 2 ? int.Parse(parts[2]) : -1);
                    break;
                case "pick":
                    ((Picker)Find(arg)).SelectedIndex = int.Parse(parts[2]);
                    break;
                case "type":
                    ((Entry)Find(arg)).Text = parts.Length > 2 ? parts[2] : "";
                    break;
                case "row":
                    var list = (ListView)Find(arg);
                    list.SelectedItem = list.ItemsSource.Cast<object>().ElementAt(int.Parse(parts[2]));
                    break;
                case "back":
                    if (!Activity.Application.MainPage.SendBackButtonPressed())
                        return false;
                    break;
                case "answer":
                    if (!Activity.Answer(string.Join(" ", parts.Skip(1))))
                        throw new InvalidOperationException("no such alert button");
                    break;
                case "adclick":
                    InterstitialAd.Shown?.Click();
                    break;
                default:
                    throw new InvalidOperationException("unknown touch: " + parts[0]);
            }
            return true;
        }

        private void Tap(string name, int row)
        {
            var item = ((IEnumerable<ToolbarItem>)Top.ToolbarItems).FirstOrDefault(t => t.Text == name);
            if (item != null)
            {
                ((IMenuItemController)item).Activate();
                return;
            }
            Element root = Content;
            if (row >= 0)
            {
                var list = Views(Content).OfType<ListView>().First();
                root = Cell(list, list.ItemsSource.Cast<object>().ElementAt(row)).View;
            }
            var view = Views(root).First(v => v.IsVisible && (Name(v) == name || v.ClassId == name || (v as Button)?.Text == name));
            if (view is Button button)
                button.SendClicked();
            else
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                    tap.SendTapped(view);
        }

        private Element Find(string name)
        {
            return Views(Content).First(v => Name(v) == name);
        }

        private static IEnumerable<View> Views(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is View view)
                    yield return view;
                foreach (var inner in Views(child))
                    yield return inner;
            }
        }

        private static ViewCell Cell(ListView list, object item)
        {
            var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
            var cell = (ViewCell)template.CreateContent();
            cell.Parent = list;
            cell.BindingContext = item;
            return cell;
        }

        /// <summary>
        /// The x:Name of a view: the field of a page in the stack that holds it.
        /// </summary>
        private static string Name(Element element)
        {
            var navigation = Activity.Application.MainPage as NavigationPage;
            var pages = navigation != null ? navigation.Navigation.NavigationStack : new[] { Activity.Application.MainPage };
            foreach (var page in pages)
                foreach (var field in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                    if (ReferenceEquals(field.GetValue(page), element))
                        return field.Name;
            return null;
        }

        /// <summary>
        /// The page on top as text: title, tabs, toolbar, the visible views of the current page
        /// and the open alert.
        /// </summary>
        public string Screen()
        {
            string text = null;
            Looper.MainLooper.Run(() => text = Draw());
            return text;
        }

        private string Draw()
        {
            var screen = new StringBuilder();
            var top = Top;
            screen.AppendLine("== " + top.Title + " ==");
            if (top is TabbedPage tabbed)
                screen.AppendLine("tabs: " + string.Join(" | ", tabbed.Children.Select(c => c == tabbed.CurrentPage ? "[" + c.Title + "]" : c.Title)));
            if (top.ToolbarItems.Count > 0)
                screen.AppendLine("toolbar: " + string.Join(" | ", top.ToolbarItems.Select(t => t.Text)));
            Draw(Content, screen, "");
            if (InterstitialAd.Shown != null)
                screen.AppendLine("interstitial " + InterstitialAd.Shown.AdUnitId + ": shown");
            foreach (var alert in Activity.Alerts)
                screen.AppendLine("alert " + alert.Title + ": " + alert.Message + " [" + string.Join("] [", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)) + "]");
            return screen.ToString();
        }

        private static void Draw(Element element, StringBuilder screen, string indent)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                var view = child as View;
                if (view == null || !view.IsVisible)
                    continue;
                var line = Describe(view);
                if (line != null)
                    screen.AppendLine(indent + (Name(view) != null ? Name(view) + " " : "") + line);
                if (view is ListView list && list.ItemsSource != null)
                {
                    var row = 0;
                    foreach (var item in list.ItemsSource)
                        screen.AppendLine(indent + "  " + row++ + ": " + Row(Cell(list, item).View));
                }
                else if (!(view is ListView))
                    Draw(view, screen, indent);
            }
        }

        private static string Row(View view)
        {
            var cells = new List<string>();
            foreach (var child in new[] { view }.Concat(Views(view)))
            {
                if (!child.IsVisible || (child.Parent is VisualElement parent && !parent.IsVisible))
                    continue;
                if (child is Label label && !string.IsNullOrEmpty(label.Text))
                    cells.Add(label.Text);
                else if (child is Image image && image.Source is FileImageSource file)
                    cells.Add(file.File);
            }
            return string.Join(" | ", cells);
        }

        private static string Describe(View view)
        {
            switch (view)
            {
                case Label label:
                    return "label: " + label.Text;
                case Entry entry:
                    return "entry: " + entry.Text;
                case Picker picker:
                    return "picker: " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "");
                case Button button:
                    return "button: " + button.Text;
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? "running" : null;
                case ListView _:
                    return "list:";
                case SfChart chart:
                    var axis = chart.SecondaryAxis as NumericalAxis;
                    var points = chart.Series.FirstOrDefault()?.ItemsSource?.Cast<object>().Count() ?? 0;
                    return "chart: " + points + " points, axis " + axis?.Minimum + " .. " + axis?.Maximum;
                case Image image:
                    return image.Source is FileImageSource file ? "image: " + file.File : null;
            }
            var renderer = Platform.GetRenderer(view);
            if (renderer?.View is AdView ad)
                return "banner " + ad.AdUnitId + " " + ad.AdSize + ": " + (ad.IsLoaded ? "loaded" : "loading");
            return null;
        }
    }
}
