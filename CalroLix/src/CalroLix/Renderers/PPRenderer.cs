/*
 * Draws a label bitmap onto a SkiaSharp surface, centred and scaled to fit, or only clears the
 * canvas when constructed with clearCanvas set. ChangeLabel swaps in a new bitmap and raises
 * RefreshRequested so subscribers can request a repaint. PaintSurface records the drawn canvas
 * height in UpdatedImgHeight.
 */
using CalroLix.Renderers;
using SkiaSharp;
using System;
using System.Threading.Tasks;

using Xamarin.Forms;


namespace CalroLix.Renderers
{
    public class PPRenderer : IRenderer
    {
        SKBitmap labelBitmap;
        public event EventHandler RefreshRequested;
        bool clearCanvas;

        public PPRenderer(SKBitmap labelBitmap, bool clearCanvas)
        {
            this.labelBitmap = labelBitmap;
            this.clearCanvas = clearCanvas;
        }
        public int UpdatedImgWidth { get; set; } = 0;
        public int UpdatedImgHeight { get; set; } = 0;
        public void PaintSurface(SKSurface surface, SKImageInfo info)
        {
            if(surface == null)
            {
                return;
            }
            using (SKCanvas canvas = surface.Canvas)
            {
                canvas.Clear();
                // With clearCanvas set, the canvas stays blank and UpdatedImgHeight is not
                // updated.
                if (clearCanvas) return;
                canvas.DrawBitmap(
                    labelBitmap,
                    Uniform_Scaling(info),
                    BitmapStretch.UniformEdit, BitmapAlignment.Center, BitmapAlignment.Center);
                UpdatedImgHeight = (int)canvas.LocalClipBounds.Height;
            }
         }
        /// <summary>
        /// Scales by the smaller of the two ratios to keep the aspect ratio, centres the result,
        /// then shifts the top down 20 and pulls the right and bottom edges in by 40. Example: a
        /// 400x300 surface and a 200x200 bitmap give scale 1.5, x 50 and y 0, so the rect is (50,
        /// 20, 310, 260).
        /// </summary>
        private SKRect Uniform_Scaling(SKImageInfo info)
        {
            float scale = Math.Min((float)info.Width / labelBitmap.Width,(float)info.Height / labelBitmap.Height);

            float x = (info.Width - scale * labelBitmap.Width) / 2;
            float y = (info.Height - scale * labelBitmap.Height) / 2;

            return new SKRect(x, y+20, x + scale * labelBitmap.Width-40, y + scale * labelBitmap.Height-40);
        }

        void resizeMe(SKImageInfo info, SKBitmap bitmap)
        {
            float x = (info.Width - bitmap.Width) / 2;
            float y = 40;

            SKRect rect = new SKRect(x, y, x + bitmap.Width, y + bitmap.Height);
        }

        /// <summary>
        /// Subscribers are notified first. The new bitmap is stored afterwards and is used by the
        /// next PaintSurface call.
        /// </summary>
        public Task ChangeLabel(SKBitmap bitmap)
		{
            RefreshRequested?.Invoke(this, EventArgs.Empty);
            labelBitmap = bitmap;
            return Task.CompletedTask;
		}
	}

}
