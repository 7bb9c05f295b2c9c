/*
 * Contract for supplying a SkiaSharp typeface from a font asset.
 */
using SkiaSharp;

namespace CalroLix.Interfaces
{
    public interface IAssetHelper
    {
        SKTypeface GetSkiaTypefaceFromAssetFont();
    }
}
