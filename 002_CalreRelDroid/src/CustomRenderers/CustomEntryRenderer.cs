/*
 * Draws the Android side of CustomEntry. When an entry is attached, it can replace the native
 * background with a rounded, bordered rectangle, and it always sets the horizontal padding. Sizes
 * are converted from density-independent units to pixels through DpToPixels.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using CalreRel.Core.Components;
using System;
using Xamarin.Forms.Platform.Android;
using EntryRenderer = Xamarin.Forms.Platform.Android.EntryRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CalreRel.Core.Components.CustomEntry), typeof(CalreRel.Droid.CustomRenderers.CustomEntryRenderer))]

namespace CalreRel.Droid.CustomRenderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            // NewElement is null when the renderer is being detached, so no styling is applied
            // then.
            if (e.NewElement != null)
            {
                var element = (CustomEntry)Element;
                if (element.IsCurvedCornersEnabled)
                {
                    var gradientDrawable = new GradientDrawable();
                    gradientDrawable.SetShape(ShapeType.Rectangle);
                    gradientDrawable.SetColor(element.BackgroundColor.ToAndroid());
                    gradientDrawable.SetStroke(element.BorderWidth, element.BorderColor.ToAndroid());
                    gradientDrawable.SetCornerRadius(DpToPixels(this.Context, Convert.ToSingle(element.CornerRadius)));
                    Control.SetBackground(gradientDrawable);
                }

                // Left and right padding both come from CustomEntry.ViewPaddingLeft, truncated to
                // whole pixels by the int cast; top and bottom keep the control's current values.
                Control.SetPadding((int)DpToPixels(this.Context, Convert.ToSingle(CustomEntry.ViewPaddingLeft)), Control.PaddingTop, (int)DpToPixels(this.Context, Convert.ToSingle(CustomEntry.ViewPaddingLeft)), Control.PaddingBottom);
            }
        }

        /// <summary>
        /// Multiplies by the screen density, e.g. 8 dp on a density-2.0 screen gives 16 pixels.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
