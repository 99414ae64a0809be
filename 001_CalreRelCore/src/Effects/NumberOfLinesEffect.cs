/*
 * Two attached properties that cap a label's lines. A change to either property calls Apply, which
 * copies NumberOfLines into Label.MaxLines only while ApplyNumberOfLines is true.
 */
using Xamarin.Forms;

namespace CalreRel.Core.Effects
{
    /// <summary>
    /// Attached properties that cap a label at a number of lines; when applied, the label's
    /// MaxLines follows NumberOfLines.
    /// </summary>
    public static class NumberOfLinesEffect
    {
        public static readonly BindableProperty ApplyNumberOfLinesProperty =
            BindableProperty.CreateAttached("ApplyNumberOfLines", typeof(bool), typeof(NumberOfLinesEffect), false, propertyChanged: (b, o, n) => Apply(b));

        /// <summary>
        /// Defaults to 1. Turning ApplyNumberOfLines on without setting this caps the label at one
        /// line.
        /// </summary>
        public static readonly BindableProperty NumberOfLinesProperty =
            BindableProperty.CreateAttached("NumberOfLines", typeof(int), typeof(NumberOfLinesEffect), 1, propertyChanged: (b, o, n) => Apply(b));

        public static bool GetApplyNumberOfLines(BindableObject view) => (bool)view.GetValue(ApplyNumberOfLinesProperty);

        public static void SetApplyNumberOfLines(BindableObject view, bool value) => view.SetValue(ApplyNumberOfLinesProperty, value);

        public static int GetNumberOfLines(BindableObject view) => (int)view.GetValue(NumberOfLinesProperty);

        public static void SetNumberOfLines(BindableObject view, int value) => view.SetValue(NumberOfLinesProperty, value);

        /// <summary>
        /// Either property may be set first, because both trigger Apply. Turning ApplyNumberOfLines
        /// off leaves MaxLines at its last value. Views that are not labels are ignored.
        /// </summary>
        private static void Apply(BindableObject view)
        {
            if (view is Label label && GetApplyNumberOfLines(label))
                label.MaxLines = GetNumberOfLines(label);
        }
    }
}
