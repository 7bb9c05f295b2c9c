/*
 * Attached properties let a view ask for rounded corners through a radius, four per-corner flags
 * and a border colour string. RoutingEffect hands the effect to the platform effect registered
 * under its resolution name. Each property-changed handler keeps the view's Effects list in step
 * with its own property. It adds a single RoundCornerEffect when that value becomes set (positive,
 * true or non-blank) and none is attached yet, and it removes the attached one when that value is
 * cleared. Each handler looks only at the new value of its own property.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CalroLix.Controls
{
   /// <summary>
   /// Keeps every member through linker trimming.
   /// </summary>
   [Preserve(AllMembers = true)]
   public class RoundCornerEffect : RoutingEffect
   {
       /// <summary>
       /// This id must match the resolution group and export name of the platform effect, or the
       /// effect has nothing to resolve to.
       /// </summary>
       public RoundCornerEffect() : base("CalroLix.RoundCornerEffect")
       {

       }

       /// <summary>
       /// Defaults to 0. The handler attaches the effect for any value above 0, removes it at
       /// exactly 0, and changes nothing for negative values.
       /// </summary>
       public static readonly BindableProperty CornerRadiusProperty =
           BindableProperty.CreateAttached("CornerRadius", typeof(int), typeof(RoundCornerEffect), 0,
               propertyChanged: OnCornerRadiusChanged);

       public static int GetCornerRadius(BindableObject view)
       {
           // A null view reads as 0 instead of throwing.
           return (view == null) ? 0 : (int)view.GetValue(CornerRadiusProperty);
       }

       public static void SetCornerRadius(BindableObject view, int value)
       {
           // A null view is ignored.
           view?.SetValue(CornerRadiusProperty, value);
       }
        
       static void OnCornerRadiusChanged(BindableObject bindable, object oldValue, object newValue)
       {

           // On a BindableObject that is not a View the value is still stored, but no effect is
           // attached.
           if (!(bindable is View view))
               return;

           int value = (int)newValue;
           // Looking up an attached instance first keeps repeated changes from adding a second
           // effect.
           var effect = view.Effects.OfType<RoundCornerEffect>().FirstOrDefault();

           if (value > 0 && effect == null)
           {
               view.Effects.Add(new RoundCornerEffect());
           }

           if (value == 0 && effect != null)
           {
               view.Effects.Remove(effect);
           }
       }

       public static readonly BindableProperty TopLeftProperty =
           BindableProperty.CreateAttached("TopLeft", typeof(bool), typeof(RoundCornerEffect), false,
               propertyChanged: OnTopLeftPropertyChanged);
       /// <summary>
       /// This handler uses the radius pattern: true attaches an effect if there is none, and false
       /// removes the attached one.
       /// </summary>
       private static void OnTopLeftPropertyChanged(BindableObject bindable, object oldValue, object newValue)
       {
           if (!(bindable is View view))
               return;

           bool value = (bool)newValue;
           var effect = view.Effects.OfType<RoundCornerEffect>().FirstOrDefault();

           if (value && effect == null)
           {
               view.Effects.Add(new RoundCornerEffect());
           }

           if (!value && effect != null)
           {
               view.Effects.Remove(effect);
           }
       }

       public static readonly BindableProperty TopRightProperty =
           BindableProperty.CreateAttached("TopRight", typeof(bool), typeof(RoundCornerEffect), false,
               propertyChanged: OnTopRightPropertyChanged);

       /// <summary>
       /// This handler follows the TopLeft pattern.
       /// </summary>
       private static void OnTopRightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
       {
           if (!(bindable is View view))
               return;

           bool value = (bool)newValue;
           var effect = view.Effects.OfType<RoundCornerEffect>().FirstOrDefault();

           if (value && effect == null)
           {
               view.Effects.Add(new RoundCornerEffect());
           }

           if (!value && effect != null)
           {
               view.Effects.Remove(effect);
           }
       }

       public static readonly BindableProperty BottomRightProperty =
           BindableProperty.CreateAttached("BottomRight", typeof(bool), typeof(RoundCornerEffect), false,
               propertyChanged: OnBottomRightPropertyChanged);

       /// <summary>
       /// This handler follows the TopLeft pattern.
       /// </summary>
       private static void OnBottomRightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
       {
           if (!(bindable is View view))
               return;

           bool value = (bool)newValue;
           var effect = view.Effects.OfType<RoundCornerEffect>().FirstOrDefault();

           if (value && effect == null)
           {
               view.Effects.Add(new RoundCornerEffect());
           }

           if (!value && effect != null)
           {
               view.Effects.Remove(effect);
           }
       }

       public static readonly BindableProperty BottomLeftProperty =
           BindableProperty.CreateAttached("BottomLeft", typeof(bool), typeof(RoundCornerEffect), false,
               propertyChanged: OnBottomLeftPropertyChanged);

       /// <summary>
       /// This handler follows the TopLeft pattern.
       /// </summary>
       private static void OnBottomLeftPropertyChanged(BindableObject bindable, object oldValue, object newValue)
       {
           if (!(bindable is View view))
               return;

           bool value = (bool)newValue;
           var effect = view.Effects.OfType<RoundCornerEffect>().FirstOrDefault();

           if (value && effect == null)
           {
               view.Effects.Add(new RoundCornerEffect());
           }

           if (!value && effect != null)
           {
               view.Effects.Remove(effect);
           }
       }

       /// <summary>
       /// The colour is kept as a string and defaults to empty. Null, empty and whitespace-only
       /// values all count as unset.
       /// </summary>
       public static readonly BindableProperty BorderColorProperty =
           BindableProperty.CreateAttached("BorderColor", typeof(string), typeof(RoundCornerEffect), string.Empty,
               propertyChanged: OnBorderColorPropertyChange);

       public static bool GetBottomLeft(BindableObject view)
       {
           // A null view reads as false, and the same holds for the other corner getters.
           return view != null && (bool)view.GetValue(BottomLeftProperty);
       }

       public static bool GetBottomRight(BindableObject view)
       {
           return view != null && (bool)view.GetValue(BottomRightProperty);
       }

       public static bool GetTopRight(BindableObject view)
       {
           return view != null && (bool)view.GetValue(TopRightProperty);
       }

       public static bool GetTopLeft(BindableObject view)
       {
           return view != null && (bool)view.GetValue(TopLeftProperty);
       }
       public static void SetTopLeft(BindableObject view, bool value)
       {
           view?.SetValue(TopLeftProperty, value);
       }

       public static string GetBorderColor(BindableObject view)
       {
           return (view == null) ? string.Empty : (string)view.GetValue(BorderColorProperty);
       }

       public static void SetBorderColor(BindableObject view, string value)
       {
           view?.SetValue(BorderColorProperty, value);
       }

       static void OnBorderColorPropertyChange(BindableObject bindable, object oldValue, object newValue)
       {
           if (!(bindable is View view))
               return;

           string value = (string)newValue;
           var effect = view.Effects.OfType<RoundCornerEffect>().FirstOrDefault();

           // The value is tested with IsNullOrWhiteSpace, so a blank string such as "  " removes
           // the effect just as an empty one does.
           if (!string.IsNullOrWhiteSpace(value) && effect == null)
           {
               view.Effects.Add(new RoundCornerEffect());
           }

           if (string.IsNullOrWhiteSpace(value) && effect != null)
           {
               view.Effects.Remove(effect);
           }
       }

    }
}
