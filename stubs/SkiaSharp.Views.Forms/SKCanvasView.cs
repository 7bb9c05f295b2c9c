// Stand-in for SkiaSharp.Views.Forms: an SKCanvasView with no native view behind it. When it is
// invalidated it paints into an off-screen SkiaSharp surface of its size and keeps the picture,
// so that the phone stand-in can save what it drew.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        /// <summary>Raised with each picture the view has painted.</summary>
        public static event EventHandler<SKImage> Painted;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public SKImage Snapshot { get; private set; }

        public void InvalidateSurface()
        {
            var width = (int)(Width > 0 ? Width : WidthRequest);
            var height = (int)(Height > 0 ? Height : HeightRequest);
            if (width <= 0 || height <= 0) return;
            var info = new SKImageInfo(width, height);
            using (var surface = SKSurface.Create(info))
            {
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                Snapshot = surface.Snapshot();
            }
            Painted?.Invoke(this, Snapshot);
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
