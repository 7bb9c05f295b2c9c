using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalroLix
{
    /// <summary>
    /// XAML markup for an image embedded in this assembly, e.g.
    /// {local:ImageResource CalroLix.Images.helpheader_image.png}.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResource : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Source == null ? null : ImageSource.FromResource(Source, typeof(ImageResource).Assembly);
        }
    }
}
