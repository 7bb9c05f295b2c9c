/*
 * Android renderer for the shared CustomFrame control that, each time the element changes,
 * replaces the native frame's background with the FrameStyle drawable resource.
 */
using Android.Content;


using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(SharedClasses.CustomControls.CustomFrame), typeof(CalroLix.Droid.CustomFrameRenderer))]

namespace CalroLix.Droid
{
    public class CustomFrameRenderer : FrameRenderer
    {
        public CustomFrameRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Frame> e)
        {
            base.OnElementChanged(e);

            this.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.FrameStyle));
        }
    }
}
