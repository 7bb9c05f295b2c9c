// Stand-in for FFImageLoading.Svg.Forms: an SvgCachedImage is a plain Xamarin.Forms view that
// holds its Source; the phone stand-in shows what the source names, it draws no SVG.
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(SvgCachedImage));

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        /// <summary>Nothing to set up: the stand-in view draws nothing.</summary>
        public static void Init(bool? enableFastRenderer) { }
    }
}
