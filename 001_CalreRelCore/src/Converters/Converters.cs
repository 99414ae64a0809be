/*
 * Value converters for XAML bindings: day headers and event times for the calendar, and boolean
 * negation. Each one-way converter passes values of the wrong type through unchanged; ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using CalreRel.Core.Models.Events;
using Xamarin.Forms;

namespace CalreRel.Core.Converters
{
    /// <summary>
    /// The calendar's day header: the group key (a date) as "Pazartesi, 14 Aralık".
    /// </summary>
    public class DayOfWeekConverter : IValueConverter
    {
        /// <summary>
        /// Always formats with tr-TR, ignoring the culture argument. Only the date part is shown.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is DateTime date ? date.ToString("dddd, d MMMM", new CultureInfo("tr-TR")) : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// A calendar event's time span, "09:00 - 10:30".
    /// </summary>
    public class TimeRangeConverter : IValueConverter
    {
        /// <summary>
        /// Takes the whole event, not a date: StartDate and End in 24-hour "HH:mm".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is UserEventAppModel ev ? $"{ev.StartDate:HH:mm} - {ev.End:HH:mm}" : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class NegateBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Null and non-bool values count as false, so they convert to true. ConvertBack applies
        /// the same negation.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }
}
