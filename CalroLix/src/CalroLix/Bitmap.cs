/*
 * Adds a SkiaSharp canvas method that draws a bitmap into a rectangle under a chosen stretch mode
 * and places it by separate horizontal and vertical alignments. DrawBitmap finds one scale factor
 * for both axes, asks Align for the left and top edges, and draws inside a clip of the destination
 * so any overflow is cut off.
 */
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
        /// These aliases share the values of Uniform and UniformToFill, so DrawBitmap treats them
        /// the same way.
        /// </summary>
        AspectFit = Uniform,
        AspectFill = UniformToFill,
        UniformEdit
    }

    /// <summary>
    /// Draws a bitmap into a destination rectangle, stretched and aligned as asked.
    /// </summary>
    public static class SKCanvasExtensions
    {
        public static void DrawBitmap(this SKCanvas canvas, SKBitmap bitmap, SKRect dest, BitmapStretch stretch,
            BitmapAlignment horizontal = BitmapAlignment.Center, BitmapAlignment vertical = BitmapAlignment.Center, SKPaint paint = null)
        {
            // Fill and UniformEdit draw into dest as given; UniformEdit is for a rectangle the
            // caller has already scaled uniformly.
            if (stretch == BitmapStretch.Fill || stretch == BitmapStretch.UniformEdit)
            {
                canvas.DrawBitmap(bitmap, dest, paint);
                return;
            }
            // None keeps the scale at 1, so the bitmap is drawn at its own pixel size.
            float scale = 1;
            if (stretch == BitmapStretch.Uniform)
            {
                // Example: a 100x50 bitmap in a 200x200 rect gives Min(2, 4) = 2, a 200x100 image,
                // or Max(2, 4) = 4 for UniformToFill, a 400x200 image.
                scale = System.Math.Min(dest.Width / bitmap.Width, dest.Height / bitmap.Height);
            }
            else if (stretch == BitmapStretch.UniformToFill)
            {
                scale = System.Math.Max(dest.Width / bitmap.Width, dest.Height / bitmap.Height);
            }
            float width = scale * bitmap.Width;
            float height = scale * bitmap.Height;
            float x = Align(horizontal, dest.Left, dest.Right, width);
            float y = Align(vertical, dest.Top, dest.Bottom, height);
            canvas.Save();
            // The clip trims whatever spills past dest under UniformToFill or None, and Save and
            // Restore drop the clip again afterwards.
            canvas.ClipRect(dest);
            canvas.DrawBitmap(bitmap, new SKRect(x, y, x + width, y + height), paint);
            canvas.Restore();
        }

        /// <summary>
        /// Any value other than Start or End is centred.
        /// </summary>
        private static float Align(BitmapAlignment alignment, float start, float end, float size)
        {
            if (alignment == BitmapAlignment.Start)
            {
                return start;
            }
            else if (alignment == BitmapAlignment.End)
            {
                return end - size;
            }
            else
            {
                // Example: start 0, end 200, size 100 gives 50; a size larger than the span gives
                // a negative offset, so the overflow is split evenly on both sides.
                return (start + end - size) / 2;
            }
        }
    }
}
