using Xamarin.Forms;

namespace CalroLix.Controls
{
    /// <summary>
    /// The footer band at the bottom of the label and reprint lists.
    /// </summary>
    public class FooterView : ContentView
    {
        public FooterView()
        {
            Content = new Image { Source = new ImageResource { Source = "CalroLix.Images.footerImage1.png" }.ProvideValue(null) as ImageSource, Aspect = Aspect.AspectFill };
        }
    }
}
