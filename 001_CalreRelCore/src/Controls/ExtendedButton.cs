/*
 * Extends Button with two bindable TextAlignment properties for placing its content vertically and
 * horizontally. Both default to Center, and because they are bindable properties they can be set
 * from XAML, styles or bindings.
 */
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace CalreRel.Core.Controls
{
    public class ExtendedButton : Button
    {
        /// <summary>
        /// The vertical content alignment property.
        /// </summary>
        public static readonly BindableProperty VerticalContentAlignmentProperty = BindableProperty.Create("VerticalContentAlignment", typeof(TextAlignment), typeof(ExtendedButton), TextAlignment.Center);

        /// <summary>
        /// The horizontal content alignment property.
        /// </summary>
        public static readonly BindableProperty HorizontalContentAlignmentProperty = BindableProperty.Create("HorizontalContentAlignment", typeof(TextAlignment), typeof(ExtendedButton), TextAlignment.Center);
    
		public TextAlignment VerticalContentAlignment
		{
			get { return (TextAlignment)base.GetValue(VerticalContentAlignmentProperty); }
			set
			{
				// TextAlignment is an enum, so this compares values directly; setting the current
				// alignment returns without calling SetValue or raising PropertyChanged.
				if (VerticalContentAlignment == value)
				{
					return;
				}

				SetValue(VerticalContentAlignmentProperty, value);
				OnPropertyChanged(nameof(VerticalContentAlignment));
			}
		}

		/// <summary>
		/// Gets or sets the horizontal content alignment.
		/// </summary>
		/// <value>The horizontal content alignment.</value>
		public TextAlignment HorizontalContentAlignment
		{
			get { return (TextAlignment)base.GetValue(HorizontalContentAlignmentProperty); }
			set
			{
				if (HorizontalContentAlignment == value)
				{
					return;
				}

				SetValue(HorizontalContentAlignmentProperty, value);
				OnPropertyChanged(nameof(HorizontalContentAlignment));
			}
		}
    }
}
