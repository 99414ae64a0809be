/*
 * An Entry subclass with four bindable border settings, so they can be set from XAML, styles or
 * bindings. Each CLR property reads and writes its BindableProperty.
 */
using Xamarin.Forms;

namespace CalreRel.Core.Components
{
    /// <summary>
    /// An entry with an optional rounded border; the Android renderer draws it.
    /// </summary>
    public class CustomEntry : Entry
    {
        // Horizontal padding of the text, in dp.
        public const int ViewPaddingLeft = 10;

        /// <summary>
        /// Defaults: a gray border, 1 unit wide, corner radius 0 and curved corners enabled. A
        /// value that is never set reads as these.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomEntry), Color.Gray);

        /// <summary>
        /// Typed int, unlike CornerRadius, which is a double. Bound values must convert to these
        /// types.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(CustomEntry), 1);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(CustomEntry), 0d);

        public static readonly BindableProperty IsCurvedCornersEnabledProperty =
            BindableProperty.Create(nameof(IsCurvedCornersEnabled), typeof(bool), typeof(CustomEntry), true);

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }

        public int BorderWidth { get => (int)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }

        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

        public bool IsCurvedCornersEnabled { get => (bool)GetValue(IsCurvedCornersEnabledProperty); set => SetValue(IsCurvedCornersEnabledProperty, value); }
    }
}
