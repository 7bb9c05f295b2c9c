/*
 * Android renderer for the shared CustomPicker control that, when the element names an Image,
 * replaces the native picker's background with a layered drawable: that image scaled to 24 by 24
 * pixels at the right, with a gray stroked border beneath it only when HeaderTitle is empty.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Core.Content;
using SharedClasses.CustomControls;

using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(SharedClasses.CustomControls.CustomPicker), typeof(CalroLix.Droid.CustomPickerRenderer))]

namespace CalroLix.Droid
{
    public class CustomPickerRenderer : Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer
    {
        private CustomPicker element;

        public CustomPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            // The element field is what AddPickerStyles reads, so it must be set before that call.
            element = (CustomPicker)Element;
            if (Control != null && Element != null && !string.IsNullOrEmpty(element.Image))
            {
                Control.Background = AddPickerStyles(element.Image);
            }
        }

        public LayerDrawable AddPickerStyles(string imagePath)
        {
            ShapeDrawable border = null;

            Drawable[] layers = null;

            if (!string.IsNullOrEmpty(element.HeaderTitle))
            {
                layers = new Drawable[] { GetDrawable(imagePath) };
            }
            else
            {
                border = new ShapeDrawable();
                border.Paint.Color = Color.Gray;
                border.SetPadding(10, 10, 10, 10);
                border.Paint.SetStyle(Paint.Style.Stroke);
                layers = new Drawable[] { border, GetDrawable(imagePath) };
            }
            LayerDrawable layerDrawable = new LayerDrawable(layers);
            layerDrawable.SetLayerInset(0, 0, 0, 0, 0);
            return layerDrawable;
        }

        private BitmapDrawable GetDrawable(string imagePath)
        {
            // Looks the name up as a drawable resource of this app package; the cast below
            // requires it to load as a bitmap drawable.
            int resourceId = Resources.GetIdentifier(imagePath, "drawable", Context.PackageName);

            BitmapDrawable drawable = ((BitmapDrawable)ContextCompat.GetDrawable(Context, resourceId));
            Bitmap bitmap = drawable.Bitmap;

            // Scaled with filtering to a fixed 24-pixel square; right gravity keeps it at the
            // right edge instead of stretched across the layer.
            return new BitmapDrawable(Resources, Bitmap.CreateScaledBitmap(bitmap, 24, 24, true))
            {
                Gravity = GravityFlags.Right
            };
        }
    }
}
