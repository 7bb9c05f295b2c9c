// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init puts the phone's platform services under
// Xamarin.Forms (UI thread, timers, sizes, runtime platform Android) and LoadApplication attaches
// the app, enabling its pages so alerts reach the screen and running the exported renderers on
// the elements they are registered for. Nothing is drawn: the phone program shows the pages as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using AndroidStandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        public static Application LoadedApplication { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState) { }

        private Page shown;

        protected void LoadApplication(Application application)
        {
            LoadedApplication = application;
            application.DescendantAdded += (sender, e) => Attach(e.Element);
            application.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(Application.MainPage)) SetRoot(application); };
            application.ModalPushed += (sender, e) => AttachTree(e.Modal);
            AttachTree(application.MainPage);
            Phone.AfterWork += ShowTopPage;
            application.SendStart();
        }

        /// <summary>A new main page replaces everything shown, modal pages too, as Android's platform does.</summary>
        private void SetRoot(Application application)
        {
            while (application.NavigationProxy.ModalStack.Count > 0) _ = application.NavigationProxy.PopModalAsync(false);
            AttachTree(application.MainPage);
        }

        private void AttachTree(Element root)
        {
            if (root == null) return;
            Attach(root);
            foreach (var element in root.Descendants()) Attach(element);
        }

        /// <summary>Enables the element as a platform does and gives it its exported renderer.</summary>
        private void Attach(Element element)
        {
            if (!(element is VisualElement visual) || visual.IsPlatformEnabled) return;
            visual.IsPlatformEnabled = true;
            var rendererType = Registrar.Registered.GetHandlerTypeForObject(visual);
            if (rendererType != null && typeof(IVisualElementRenderer).IsAssignableFrom(rendererType))
                ((IVisualElementRenderer)Activator.CreateInstance(rendererType, this)).SetElement(visual);
        }

        /// <summary>After each piece of UI work: the page now on top appears and the one it covers disappears, as on screen.</summary>
        private void ShowTopPage()
        {
            var main = LoadedApplication?.MainPage;
            var top = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            var page = top is NavigationPage navigation ? navigation.CurrentPage : top;
            if (page == shown) return;
            var hidden = shown;
            shown = page;
            hidden?.SendDisappearing();
            page?.SendAppearing();
        }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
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

    /// <summary>A renderer: the native view it drives (TNativeView) stands in memory only.</summary>
    public abstract class ViewRenderer<TElement, TNativeView> : global::Android.Views.View, IVisualElementRenderer
        where TElement : VisualElement where TNativeView : global::Android.Views.View, new()
    {
        protected ViewRenderer(Context context) => Context = context;

        public Context Context { get; }

        public global::Android.Content.Res.Resources Resources => Context.Resources;

        public TElement Element { get; private set; }

        public TNativeView Control { get; private set; }

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            Control = Control ?? new TNativeView();
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
    {
        public EntryRenderer(Context context) : base(context) { }
    }

    public class FrameRenderer : ViewRenderer<Frame, global::Android.Views.View>
    {
        public FrameRenderer(Context context) : base(context) { }
    }

    internal class PhonePlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Phone.OnUiThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: case NamedSize.Body: case NamedSize.Subtitle: return 16;
                case NamedSize.Large: case NamedSize.Title: return 22;
                case NamedSize.Header: return 96;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the phone stand-in");

        public void OpenUriAction(Uri uri) => Phone.Post(() => { });

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Phone.Post(() =>
            {
                if (!callback()) timer.Dispose();
                else timer.Change(interval, Timeout.InfiniteTimeSpan);
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => global::Android.App.Activity.Current?.Finish();

        /// <summary>A size for a view with no native control: a line of text, or the view's requests.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? string.Empty;
            double width = view.WidthRequest > 0 ? view.WidthRequest : Math.Max(40, text.Length * 8);
            double height = view.HeightRequest > 0 ? view.HeightRequest : 40;
            return new SizeRequest(new Size(Math.Min(width, double.IsInfinity(widthConstraint) ? width : widthConstraint), height));
        }
    }

    internal class PhoneTicker : Ticker
    {
        private Timer timer;

        protected override void EnableTimer() => timer = new Timer(_ => Phone.Post(() => SendSignals()), null, 0, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    internal class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Phone.Settings.ScreenWidthPixels, Phone.Settings.ScreenHeightPixels);

        public override Size ScaledScreenSize => new Size(Phone.Settings.ScreenWidthPixels / Phone.Settings.Density, Phone.Settings.ScreenHeightPixels / Phone.Settings.Density);

        public override double ScalingFactor => Phone.Settings.Density;
    }

    internal class PhoneSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.PhonePlatformServices();
            Device.Info = new Platform.Android.PhoneDeviceInfo();
            Device.SetIdiom(Phone.Settings.ScreenWidthPixels / Phone.Settings.Density < 600 ? TargetIdiom.Phone : TargetIdiom.Tablet);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.PhoneSystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    /// <summary>Registers a renderer for a Forms element type, as the Android platform assembly does.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(Context context) : base(context) { }
    }
}
