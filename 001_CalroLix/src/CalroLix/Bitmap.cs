using SkiaSharp;

namespace CalroLix
{
    public enum BitmapAlignment
    {
        Start,
        Center,
        End
    }

    public enum BitmapStretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill,
        /// <summary>
        /// AspectFit and AspectFill are aliases with the same underlying values as Uniform and
        /// UniformToFill, so they compare equal.
        /// </summary>
        AspectFit = Uniform,
        AspectFill = UniformToFill,
        UniformEdit
    }
}
