using Xamarin.Forms;

namespace SharedClasses.CustomControls
{
    /// <summary>
    /// A picker whose Android renderer draws the drawable named by Image at its right edge, with a
    /// grey border unless HeaderTitle is set.
    /// </summary>
    public class CustomPicker : Picker
    {
        public string Image { get; set; }

        public string HeaderTitle { get; set; }
    }

    /// <summary>An entry drawn without the platform underline by its Android renderer.</summary>
    public class CustomEntry : Entry
    {
    }

    public class CustomSearchBar : SearchBar
    {
    }

    /// <summary>A frame drawn with the app's frame style by its Android renderer.</summary>
    public class CustomFrame : Frame
    {
    }
}
