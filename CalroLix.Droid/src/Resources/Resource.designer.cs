// The ids the Android build generates from Resources/ (layout, drawable), as aapt numbers them.
namespace CalroLix.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int FrameStyle = 0x7f020000;
            public const int flex_logo = 0x7f020001;
            public const int ic_arrow_drop_down = 0x7f020002;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }
    }
}
