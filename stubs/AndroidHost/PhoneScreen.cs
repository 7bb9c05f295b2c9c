// The phone's screen: shows the current page as text (title, then each visible label, entry,
// picker, slider, switch, button, tappable view and list item, numbered where it takes input), the
// dialogs, alerts and toasts as they come, and takes the user's commands on the real Forms
// elements: tap N, type N <text>, pick N <item>, toggle N, back, answer <button>, wait <seconds>,
// screen; and the phone's own: sleep and resume (the app leaves and comes back to the screen),
// network on|off. Canvas views that paint are saved as PNG files in the data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CalroLix.Droid;
using CalroLix.Interfaces;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using AlertDialog = Android.App.AlertDialog;

namespace AndroidStandIn
{
    public class PhoneScreen
    {
        private static PhoneScreen current;
        private readonly Action<string> notify;
        private readonly List<object> dialogs = new List<object>();
        private readonly Dictionary<int, (string Kind, Element Element, Action<string> Act)> targets = new Dictionary<int, (string, Element, Action<string>)>();
        private int canvasCount;

        private PhoneScreen(Action<string> notify) => this.notify = notify ?? (_ => { });

        public MainActivity Activity { get; private set; }

        public string DataFolder => Phone.Settings.DataFolder;

        /// <summary>Turns the phone on with these settings and starts the app as Android does.</summary>
        public static PhoneScreen Start(PhoneSettings settings, Action<string> notify = null)
        {
            settings.DataFolder = Path.GetFullPath(settings.DataFolder);
            settings.CaptureFolder = Path.GetFullPath(settings.CaptureFolder);
            Directory.CreateDirectory(settings.DataFolder);
            // The app's documents folder (MyDocuments) is the XDG documents folder on this system.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", settings.DataFolder);
            Phone.Settings = settings;
            PhoneState.NetworkAccess = settings.NetworkOn ? NetworkAccess.Internet : NetworkAccess.None;
            PhoneState.Display = new DisplayInfo(settings.ScreenWidthPixels, settings.ScreenHeightPixels, settings.Density, DisplayOrientation.Portrait);
            PhoneState.PhonePermission = settings.PhonePermissionGranted ? PermissionStatus.Granted : PermissionStatus.Denied;

            bool first = current == null;
            current = new PhoneScreen(notify);
            if (first) Subscribe();
            Phone.Start();
            Phone.Run(() =>
            {
                current.Activity = new MainActivity();
                current.Activity.PerformCreate(null);
                current.Activity.PerformWindowFocusChanged(true);
            });
            current.Settle();
            return current;
        }

        private static void Subscribe()
        {
            var subscriber = new object();
            Phone.Toasted += text => current.notify("toast: " + text);
            Phone.DialogShown += dialog => current.AddDialog(dialog);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) => current.AddDialog(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) => current.AddDialog(args));
            PhoneState.Changed += (sender, what) => current.notify(what);
            SKCanvasView.Painted += (sender, image) =>
            {
                var path = Path.Combine(current.DataFolder, $"canvas-{++current.canvasCount}.png");
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100)) File.WriteAllBytes(path, data.ToArray());
                current.notify("canvas: " + path);
            };
        }

        private void AddDialog(object dialog)
        {
            lock (dialogs) dialogs.Add(dialog);
            notify(DialogText(dialog));
        }

        /// <summary>Waits until the UI thread has nothing left to do.</summary>
        public void Settle()
        {
            for (int i = 0; i < 4; i++)
            {
                Phone.Run(() => { });
                Thread.Sleep(100);
            }
        }

        public Page CurrentPage
        {
            get
            {
                var main = Application.Current?.MainPage;
                var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
                return page is NavigationPage navigation ? navigation.CurrentPage : page;
            }
        }

        /// <summary>The screen as text; numbered lines take input.</summary>
        public string Show()
        {
            var text = new StringBuilder();
            Phone.Run(() =>
            {
                targets.Clear();
                var page = CurrentPage;
                if (page == null) { text.AppendLine("(no page)"); return; }
                var size = Device.Info.ScaledScreenSize;
                page.Layout(new Rectangle(0, 0, size.Width, size.Height));
                text.AppendLine($"== {page.GetType().Name}: {page.Title} ==");
                var titleView = NavigationPage.GetTitleView(page);
                if (titleView != null) Visit(titleView, text);
                Visit(page, text);
                if ((DependencyService.Get<IActivityIndicatorService>() as ActivityIndicatorService)?.Overlay != null) text.AppendLine("(busy)");
                lock (dialogs)
                {
                    dialogs.RemoveAll(d => d is AlertDialog a && !a.IsShowing);
                    foreach (var dialog in dialogs) text.AppendLine("open " + DialogText(dialog));
                }
            });
            return text.ToString();
        }

        private static string DialogText(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert: return $"alert: {alert.Title}: {alert.Message} [{string.Join(" | ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null))}]";
                case ActionSheetArguments sheet: return $"choose: {sheet.Title} [{string.Join(" | ", sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null))}]";
                case AlertDialog android: return $"dialog: {android.Title}: {android.Message} [{string.Join(" | ", android.Buttons)}]";
                default: return dialog.ToString();
            }
        }

        private int Target(string kind, Element element, Action<string> act)
        {
            int n = targets.Count + 1;
            targets[n] = (kind, element, act);
            return n;
        }

        private static IEnumerable<TapGestureRecognizer> Taps(Element element) =>
            (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>() ?? Enumerable.Empty<TapGestureRecognizer>();

        /// <summary>Quiet: inside a tappable view, whose line already names its texts.</summary>
        private void Visit(Element element, StringBuilder text, bool quiet = false)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            var taps = Taps(element).ToList();
            if (taps.Count > 0)
            {
                text.AppendLine($"[{Target("tap", element, _ => taps.ForEach(t => t.SendTapped((View)element)))}] (tap) {Describe(element)}");
            }
            switch (element)
            {
                case Label label:
                    if (taps.Count == 0 && !quiet && !string.IsNullOrWhiteSpace(label.Text ?? label.FormattedText?.ToString())) text.AppendLine(label.Text ?? label.FormattedText.ToString());
                    return;
                case Button button:
                    text.AppendLine($"[{Target("button", button, _ => button.SendClicked())}] (button{(button.IsEnabled ? "" : ", off")}) {button.Text}");
                    return;
                case SearchBar search:
                    text.AppendLine($"[{Target("type", search, value => { search.Text = value; search.OnSearchButtonPressed(); })}] (search) {search.Placeholder}: {search.Text}");
                    return;
                case InputView input:
                    text.AppendLine($"[{Target("type", input, value => Type(input, value))}] ({(input is Entry e && e.IsPassword ? "password" : "entry")}) {input.Placeholder}: {((input as Entry)?.IsPassword == true ? new string('*', input.Text?.Length ?? 0) : input.Text)}");
                    return;
                case Picker picker:
                    text.AppendLine($"[{Target("pick", picker, value => Pick(picker, value))}] (picker) {picker.Title}: {PickerText(picker, picker.SelectedItem)}");
                    return;
                case Slider slider:
                    text.AppendLine($"[{Target("type", slider, value => slider.Value = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture))}] (slider) {slider.Minimum}-{slider.Maximum}: {slider.Value}");
                    return;
                case Switch toggle:
                    text.AppendLine($"[{Target("toggle", toggle, _ => toggle.IsToggled = !toggle.IsToggled)}] (switch) {(toggle.IsToggled ? "on" : "off")}");
                    return;
                case CheckBox check:
                    text.AppendLine($"[{Target("toggle", check, _ => check.IsChecked = !check.IsChecked)}] (check) {(check.IsChecked ? "on" : "off")}");
                    return;
                case ListView list:
                    VisitItems(list, list.ItemsSource, list.ItemTemplate, text, (item, index) => { list.SelectedItem = item; list.NotifyRowTapped(index, null); });
                    return;
                case SelectableItemsView items:
                    VisitPart((items as StructuredItemsView)?.Header, items, text);
                    VisitItems(items, items.ItemsSource, items.ItemTemplate, text, (item, index) => items.SelectedItem = item);
                    VisitPart((items as StructuredItemsView)?.Footer, items, text);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList()) Visit(child, text, quiet || taps.Count > 0);
        }

        /// <summary>A list's header or footer view, drawn with the list's binding context.</summary>
        private void VisitPart(object part, Element owner, StringBuilder text)
        {
            if (!(part is View view)) return;
            if (view.Parent == null) view.Parent = owner;
            view.BindingContext = owner.BindingContext;
            Visit(view, text);
        }

        private void VisitItems(Element owner, IEnumerable source, DataTemplate template, StringBuilder text, Action<object, int> select)
        {
            int index = 0;
            foreach (var item in source?.Cast<object>().ToList() ?? new List<object>())
            {
                int position = index++;
                int number = Target("item", owner, _ => select(item, position));
                var content = (template as DataTemplateSelector)?.SelectTemplate(item, owner).CreateContent() ?? template?.CreateContent();
                var view = content is ViewCell cell ? cell.View : content as View;
                string line = item.ToString();
                if (view != null)
                {
                    var inner = new StringBuilder();
                    try
                    {
                        view.BindingContext = item;
                        view.Parent = owner;
                        Visit(view, inner);
                    }
                    catch (Exception ex)
                    {
                        notify($"error drawing {item}: {ex.Message}");
                    }
                    line = string.Join(" / ", inner.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()));
                }
                text.AppendLine($"[{number}] (item) {line}");
            }
        }

        private static string Describe(Element element)
        {
            if (element is SharedClasses.CustomControls.Icon icon) return Path.GetFileNameWithoutExtension(icon.IconFilePath ?? "").Split('.').LastOrDefault();
            if (element is Label label) return label.Text;
            var inside = ((IElementController)element).LogicalChildren.SelectMany(Flatten).ToList();
            var texts = inside.OfType<Label>().Where(l => l.IsVisible).Select(l => l.Text).Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Length > 60 ? t.Substring(0, 57) + "..." : t);
            var icons = inside.OfType<SharedClasses.CustomControls.Icon>().Select(i => Describe(i));
            return string.Join(" ", icons.Concat(texts).Take(3));
        }

        private static IEnumerable<Element> Flatten(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Flatten));

        private static void Type(InputView input, string value)
        {
            var controller = (IElementController)input;
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            input.Text = value;
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            (input as Entry)?.SendCompleted();
        }

        private static string PickerText(Picker picker, object item) =>
            item == null ? "" : picker.ItemDisplayBinding is Binding binding && binding.Path != null ? item.GetType().GetProperty(binding.Path)?.GetValue(item)?.ToString() : item.ToString();

        private static void Pick(Picker picker, string value)
        {
            var items = picker.ItemsSource?.Cast<object>().ToList() ?? picker.Items.Cast<object>().ToList();
            int index = items.FindIndex(i => string.Equals(PickerText(picker, i), value, StringComparison.OrdinalIgnoreCase));
            if (index < 0) throw new ArgumentException($"No item '{value}' in the picker: {string.Join(", ", items.Select(i => PickerText(picker, i)))}");
            picker.SelectedIndex = index;
        }

        /// <summary>Carries out one of the screen's commands and returns the screen after it.</summary>
        public string Do(string command)
        {
            try
            {
                return Run(command);
            }
            catch (Exception ex)
            {
                return $"{command}: {(ex is AggregateException a ? a.InnerException : ex).Message}\n" + Show();
            }
        }

        private string Run(string command)
        {
            var parts = command.Trim().Split(' ', 3);
            string verb = parts[0];
            switch (verb)
            {
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                case "screen":
                    break;
                case "back":
                    Phone.Run(() =>
                    {
                        Activity.PerformUserInteraction();
                        var main = Application.Current.MainPage;
                        if (main.Navigation.ModalStack.Count > 0) _ = main.Navigation.PopModalAsync();
                        else main.SendBackButtonPressed();
                    });
                    break;
                case "sleep":
                    Phone.Run(() => Application.Current.SendSleep());
                    break;
                case "resume":
                    Phone.Run(() => Application.Current.SendResume());
                    break;
                case "network":
                    Phone.Settings.NetworkOn = parts[1] == "on";
                    PhoneState.NetworkAccess = Phone.Settings.NetworkOn ? NetworkAccess.Internet : NetworkAccess.None;
                    break;
                case "answer":
                    Answer(command.Trim().Substring(verb.Length).Trim());
                    break;
                case "tap":
                case "type":
                case "pick":
                case "toggle":
                    Show();
                    if (!targets.TryGetValue(int.Parse(parts[1]), out var target)) return $"no input numbered {parts[1]}\n" + Show();
                    Phone.Run(() =>
                    {
                        Activity.PerformUserInteraction();
                        target.Act(parts.Length > 2 ? parts[2] : "");
                    });
                    break;
                default:
                    return "commands: tap N, type N <text>, pick N <item>, toggle N, back, answer <button>, wait <seconds>, sleep, resume, network on|off, screen, quit\n";
            }
            Settle();
            return Show();
        }

        private void Answer(string button)
        {
            object dialog;
            lock (dialogs) dialog = dialogs.LastOrDefault();
            if (dialog == null) throw new InvalidOperationException("No dialog is open");
            Phone.Run(() =>
            {
                Activity.PerformUserInteraction();
                switch (dialog)
                {
                    case AlertArguments alert: alert.SetResult(string.Equals(button, alert.Accept, StringComparison.OrdinalIgnoreCase) || alert.Cancel == null); break;
                    case ActionSheetArguments sheet: sheet.SetResult(button); break;
                    case AlertDialog android: android.Press(android.Buttons.ToList().FindIndex(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase))); break;
                }
            });
            lock (dialogs) dialogs.Remove(dialog);
        }
    }
}
