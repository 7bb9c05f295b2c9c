using System;
using CalroLix.Renderers;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace SharedClasses.CustomControls
{
    /// <summary>
    /// A canvas painted by its Renderer, repainted whenever the renderer asks through
    /// RefreshRequested or a new renderer is set.
    /// </summary>
    public class CustomCanvasView : SKCanvasView
    {
        public static readonly BindableProperty RendererProperty = BindableProperty.Create(nameof(Renderer), typeof(IRenderer), typeof(CustomCanvasView),
            propertyChanged: (bindable, oldValue, newValue) => ((CustomCanvasView)bindable).OnRendererChanged((IRenderer)oldValue, (IRenderer)newValue));

        public IRenderer Renderer
        {
            get => (IRenderer)GetValue(RendererProperty);
            set => SetValue(RendererProperty, value);
        }

        private void OnRendererChanged(IRenderer oldRenderer, IRenderer newRenderer)
        {
            if (oldRenderer != null) oldRenderer.RefreshRequested -= OnRefreshRequested;
            if (newRenderer != null) newRenderer.RefreshRequested += OnRefreshRequested;
            InvalidateSurface();
        }

        private void OnRefreshRequested(object sender, EventArgs e) => InvalidateSurface();

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);
            Renderer?.PaintSurface(e.Surface, e.Info);
        }
    }
}
