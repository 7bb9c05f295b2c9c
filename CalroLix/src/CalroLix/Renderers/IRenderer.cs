/*
 * Contract for painting onto a SkiaSharp surface, with settable image width and height and an
 * event that asks for a redraw.
 */
using SkiaSharp;
using System;

namespace CalroLix.Renderers
{
    public interface IRenderer
    {
        int UpdatedImgWidth { get; set; }
        int UpdatedImgHeight { get; set; }
        void PaintSurface(SKSurface surface, SKImageInfo info);
        event EventHandler RefreshRequested;
    }
}
