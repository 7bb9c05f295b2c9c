using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace SharedClasses.CustomControls
{
    /// <summary>
    /// A frame that shows the embedded SVG named by IconFilePath (for example
    /// "CalroLix.Images.Icons.home.svg"). Color is kept for the pages that set it; the image is
    /// drawn in its own colours.
    /// </summary>
    public class Icon : Frame
    {
        public static readonly BindableProperty IconFilePathProperty = BindableProperty.Create(nameof(IconFilePath), typeof(string), typeof(Icon),
            propertyChanged: (bindable, oldValue, newValue) => ((Icon)bindable).image.Source = ImageSource.FromResource((string)newValue, typeof(Icon).Assembly));

        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Icon), Color.Default);

        private readonly SvgCachedImage image = new SvgCachedImage();

        public Icon()
        {
            Padding = 0;
            BackgroundColor = Color.Transparent;
            Content = image;
        }

        public string IconFilePath
        {
            get => (string)GetValue(IconFilePathProperty);
            set => SetValue(IconFilePathProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }
}
