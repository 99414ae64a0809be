/*
 * Android renderer for ExtendedButton that positions the button's text inside its bounds. It sets
 * the native button's Gravity from the element's vertical and horizontal content alignment. This
 * happens when the element is attached and again whenever either alignment property changes, using
 * the AlignmentHelper extensions to map each alignment to Android gravity flags.
 */
using Android.Content;
using Android.Views;
using CalreRel.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ExtendedButton = CalreRel.Core.Controls.ExtendedButton;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CalreRel.Core.Controls.ExtendedButton), typeof(CalreRel.Droid.CustomRenderers.ExtendedButtonRenderer))]

namespace CalreRel.Droid.CustomRenderers
{
    public class ExtendedButtonRenderer : ButtonRenderer
    {
        public ExtendedButtonRenderer(Context context) : base(context)
        {
            // Bu satır çok önemli!
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            UpdateAlignment();
        }

        protected override void OnElementPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the two alignment properties trigger a gravity update; every property change
            // still reaches the base renderer afterwards.
            if (e.PropertyName == ExtendedButton.VerticalContentAlignmentProperty.PropertyName ||
                e.PropertyName == ExtendedButton.HorizontalContentAlignmentProperty.PropertyName)
            {
                UpdateAlignment();
            }

            base.OnElementPropertyChanged(sender, e);
        }

        /// <summary>
        /// For example, vertical Center with horizontal Start gives CenterVertical | Left.
        /// </summary>
        private void UpdateAlignment()
        {
            // Skips when no ExtendedButton is attached or the native button does not exist yet.
            if (Element is not ExtendedButton element || Control == null)
            {
                return;
            }

            // Metnin kendi içindeki merkezlemeyi yapan sihirli satır
            Control.Gravity = element.VerticalContentAlignment.ToDroidVerticalGravity() |
                              element.HorizontalContentAlignment.ToDroidHorizontalGravity();
        }
    }

    /// <summary>
    /// Each method maps Start, Center and End to a gravity flag; any other value throws
    /// ArgumentOutOfRangeException. Left and Right are absolute and are not mirrored for
    /// right-to-left layouts.
    /// </summary>
    public static class AlignmentHelper
    {
        public static GravityFlags ToDroidHorizontalGravity(this TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Center: return GravityFlags.CenterHorizontal;
                case TextAlignment.End: return GravityFlags.Right;
                case TextAlignment.Start: return GravityFlags.Left;
                default: throw new System.ArgumentOutOfRangeException(nameof(alignment), alignment, null);
            }
        }

        public static GravityFlags ToDroidVerticalGravity(this TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Center: return GravityFlags.CenterVertical;
                case TextAlignment.End: return GravityFlags.Bottom;
                case TextAlignment.Start: return GravityFlags.Top;
                default: throw new System.ArgumentOutOfRangeException(nameof(alignment), alignment, null);
            }
        }
    }
}
