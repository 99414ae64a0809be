/*
 * Slider that shows a media Duration and Position as TimeSpans: Duration sets Maximum in seconds,
 * Position sets Value, and moving the thumb writes Value back into Position only when the jump is
 * more than 1% of Duration.
 */
using System;
using Xamarin.Forms;

namespace CalreRel.Core.VideoLibrary
{
    public class PositionSlider : Slider
    {
        public TimeSpan Duration
        {
            get => (TimeSpan)GetValue(DurationProperty);
            set
            {
                // Skips the store and the extra change notice when the value is unchanged.
                if (TimeSpan.Equals(Duration, value))
                {
                    return;
                }

                SetValue(DurationProperty, value);
                OnPropertyChanged();
            }
        }

        public TimeSpan Position
        {
            get => (TimeSpan)GetValue(PositionProperty);
            set
            {
                if (TimeSpan.Equals(Position, value))
                {
                    return;
                }
                SetValue(PositionProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty DurationProperty = BindableProperty.Create(
                nameof(Duration), typeof(TimeSpan), typeof(PositionSlider), TimeSpan.FromTicks(1), BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var duration = ((TimeSpan)newValue).TotalSeconds;
                    ((Slider)bindable).Maximum = duration <= 0 ? 1 : duration;
                });

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(
                nameof(Position), typeof(TimeSpan), typeof(PositionSlider), TimeSpan.FromTicks(0), BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var position = ((TimeSpan)newValue).TotalSeconds;
                    ((Slider)bindable).Value = position;
                });

        public PositionSlider()
        {
            PropertyChanged += (sender, args) =>
            {
                // Only changes to Value matter here; Maximum and other properties are ignored.
                if (args.PropertyName != nameof(Value))
                {
                    return;
                }
                var position = TimeSpan.FromSeconds(Value);
                // Example: with Duration 200 s the threshold is 2 s, so Value 50 against Position
                // 49 (1/200 = 0.005) is ignored while 53 (4/200 = 0.02) updates Position; a Value
                // set from Position itself differs by almost nothing and so does not write back.
                if ((Math.Abs(position.TotalSeconds - Position.TotalSeconds) / Duration.TotalSeconds) > 0.01)
                {
                    Position = position;
                }
            };
        }
    }
}
