/*
 * An expandable panel: tapping the title flips IsOpen, and that property's change callback
 * switches the visual state and runs Open or Close. Open and Close rotate the indicator container
 * and show or hide the content element. The constructor puts the panel into its closed state at
 * once. The other bindable properties only store values for binding and do no work in this code.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomAccordion : ContentView
    {
        public CustomAccordion()
        {
            InitializeComponent();

            // Close runs before AnimationDuration is set, while it is still 0, so the indicator
            // snaps to -180 degrees with no visible animation and the content starts hidden.
            Close();

            // This is the duration in milliseconds passed to RotateTo; it is used by every later
            // Open or Close.
            AnimationDuration = 250;
            IsOpen = false;
        }

        #region Properties

        public static readonly BindableProperty ItemNameProperty = BindableProperty.Create(nameof(ItemName), typeof(string),
            typeof(CustomAccordion), null,
            BindingMode.TwoWay);

        public string ItemName
        {
            get => (string)GetValue(ItemNameProperty);
            set => SetValue(ItemNameProperty, value);
        }

        public static readonly BindableProperty IconFilePathProperty = BindableProperty.Create(nameof(IconFilePath), typeof(string),
            typeof(CustomAccordion), null,
            BindingMode.TwoWay);

        public string IconFilePath
        {
            get => (string)GetValue(IconFilePathProperty);
            set => SetValue(IconFilePathProperty, value);
        }

        /// <summary>
        /// The value is held as a string, not a Color, so bindings must supply text.
        /// </summary>
        public static readonly BindableProperty BoxViewColorProperty = BindableProperty.Create(nameof(BoxViewColor), typeof(string),
            typeof(CustomAccordion), null,
            BindingMode.TwoWay);

        public string BoxViewColor
        {
            get => (string)GetValue(BoxViewColorProperty);
            set => SetValue(BoxViewColorProperty, value);
        }

        public static readonly BindableProperty InstanceCountProperty = BindableProperty.Create(nameof(InstanceCount), typeof(string),
            typeof(CustomAccordion), null,
            BindingMode.TwoWay);

        public string InstanceCount
        {
            get => (string)GetValue(InstanceCountProperty);
            set => SetValue(InstanceCountProperty, value);
        }

        public static readonly BindableProperty ItemCountTextProperty = BindableProperty.Create(nameof(ItemCountText), typeof(string),
            typeof(CustomAccordion), null,
            BindingMode.TwoWay);

        public string ItemCountText
        {
            get => (string)GetValue(ItemCountTextProperty);
            set => SetValue(ItemCountTextProperty, value);
        }

        public static readonly BindableProperty IndicatorViewProperty = BindableProperty.Create(nameof(IndicatorView), typeof(View),
            typeof(CustomAccordion), null,
            BindingMode.TwoWay);

        public View IndicatorView
        {
            get => (View)GetValue(IndicatorViewProperty);
            set => SetValue(IndicatorViewProperty, value);
        }

        public static readonly BindableProperty AccordionContentViewProperty = BindableProperty.Create(nameof(AccordionContentView), typeof(View),
            typeof(CustomAccordion), null,
            BindingMode.TwoWay);

        public View AccordionContentView
        {
            get => (View)GetValue(AccordionContentViewProperty);
            set => SetValue(AccordionContentViewProperty, value);
        }

        /// <summary>
        /// The change callback drives all opening and closing. Because the binding is two-way, a
        /// toggle from a tap is written back to a bound source.
        /// </summary>
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool),
            typeof(CustomAccordion), false, BindingMode.TwoWay, propertyChanged: IsOpenChanged);

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public static readonly BindableProperty HeaderBackgroundColorProperty = BindableProperty.Create(
            nameof(HeaderBackgroundColor), typeof(Color),
            typeof(CustomAccordion), Color.Transparent, BindingMode.TwoWay);

        public Color HeaderBackgroundColor
        {
            get => (Color)GetValue(HeaderBackgroundColorProperty);
            set => SetValue(HeaderBackgroundColorProperty, value);
        }

        /// <summary>
        /// This is a plain property, not a bindable one, so it can't be bound. A change takes
        /// effect on the next animation.
        /// </summary>
        public uint AnimationDuration { get; set; }

        #endregion

        #region Methods

        static void IsOpenChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The callback reads sender.IsOpen rather than newValue, so the current stored value
            // decides which branch runs.
            if (bindable is null || newValue is null) return;

            CustomAccordion sender = (CustomAccordion)bindable;

            if (!sender.IsOpen)
            {
                // The state names "Closed" and "Open" must match visual states defined for this
                // view, or the style change is skipped.
                VisualStateManager.GoToState(sender, "Closed");
                sender.Close();
            }
            else
            {
                VisualStateManager.GoToState(sender, "Open");
                sender.Open();
            }
        }

        /// <summary>
        /// The rotation finishes before the content is hidden, so the indicator turns while the
        /// content is still visible. Because the method is async void, callers don't wait for it to
        /// finish.
        /// </summary>
        async void Close()
        {
            // ConfigureAwait(true) keeps the continuation on the captured context, so IsVisible is
            // set on the UI thread.
            await Task.WhenAll(IndicatorContainer.RotateTo(-180, AnimationDuration)).ConfigureAwait(true);
            AccContent.IsVisible = false;
        }

        async void Open()
        {
            // The content is shown before the rotation starts, so it appears at once rather than
            // after 250 ms.
            AccContent.IsVisible = true;
            await Task.WhenAll(IndicatorContainer.RotateTo(0, AnimationDuration)).ConfigureAwait(true);
        }

        void TitleTapped(object sender, System.EventArgs e)
        {
            // The only work here is the toggle; the IsOpen change callback runs the state change
            // and the animation.
            IsOpen = !IsOpen;
        }
        #endregion
    }
}
