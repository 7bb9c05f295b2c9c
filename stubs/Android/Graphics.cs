// Stand-in for Android.Graphics, Android.Graphics.Drawables, Android.Views and Android.Widget:
// plain objects that hold what the renderers set on them, and toasts that reach the phone's screen.
using System;
using AndroidStandIn;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        public Color(int argb) => this.argb = argb;

        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Gray => new Color(unchecked((int)0xFF888888));

        public static Color ParseColor(string colorString) =>
            new Color(unchecked((int)Convert.ToUInt32((colorString.Length == 7 ? "FF" : "") + colorString.TrimStart('#'), 16)));

        public static explicit operator int(Color color) => color.argb;

        public override string ToString() => "#" + argb.ToString("X8");
    }

    public class Paint
    {
        public enum Style { Fill, Stroke, FillAndStroke }

        public Color Color { get; set; }

        public Style PaintStyle { get; private set; }

        public void SetStyle(Style style) => PaintStyle = style;
    }

    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(int width, int height) { Width = width; Height = height; }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int ResourceId { get; set; }
        public int Padding { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom) => Padding = left;
    }

    public class GradientDrawable : Drawable
    {
        public int Color { get; private set; }

        public void SetColor(int argb) => Color = argb;
    }

    public class ShapeDrawable : Drawable
    {
        public Paint Paint { get; } = new Paint();
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources resources, Bitmap bitmap) => Bitmap = bitmap;

        public Bitmap Bitmap { get; }

        public Android.Views.GravityFlags Gravity { get; set; }
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers) => Layers = layers;

        public Drawable[] Layers { get; }

        public void SetLayerInset(int index, int left, int top, int right, int bottom) { }
    }
}

namespace Android.Views
{
    using Android.Graphics;
    using Android.Graphics.Drawables;

    [Flags]
    public enum GravityFlags { NoGravity = 0, Right = 5, Left = 3, Center = 17 }

    public class View : Java.Lang.Object
    {
        public Drawable Background { get; set; }
        public Color BackgroundColor { get; private set; }
        public (int Left, int Top, int Right, int Bottom) Padding { get; private set; }

        public void SetBackground(Drawable background) => Background = background;
        public void SetBackgroundDrawable(Drawable background) => Background = background;
        public void SetBackgroundColor(Color color) => BackgroundColor = color;
        public void SetPadding(int left, int top, int right, int bottom) => Padding = (left, top, right, bottom);
    }
}

namespace Android.Widget
{
    using Android.Content;
    using Android.Content.Res;

    public class EditText : Android.Views.View
    {
        public ColorStateList HintTextColors { get; private set; }

        public void SetHintTextColor(ColorStateList colors) => HintTextColors = colors;
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        private readonly string text;

        private Toast(string text) => this.text = text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Phone.Toast(text);
    }
}
