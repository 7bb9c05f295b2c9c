/*
 * Android renderer for the shared CustomEntry control; once the base renderer has built the native
 * text box, it clears its background, sets a fixed hint color and pulls the vertical padding in.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using AColor = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(SharedClasses.CustomControls.CustomEntry), typeof(CalroLix.Droid.CustomEntryRenderer))]

namespace CalroLix.Droid
{
    class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null) return;

            GradientDrawable gd = new GradientDrawable();
            gd.SetColor((int)Android.Graphics.Color.Transparent);
            Control.SetBackground(gd);

            Control.SetHintTextColor(Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor("#2AA3E2")));

            Control.SetBackgroundColor(AColor.White);
            // The background ends as null, which leaves the text box with no underline drawable.
            Control.Background = null;

            // Padding is in pixels; -10 top and bottom pulls the text toward the box edges.
            Control.SetPadding(0, -10, 0, -10);
        }
    }
}
