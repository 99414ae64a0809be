/*
 * A video source that holds its address as a plain Uri string in a bindable property, with no
 * parsing or validation here.
 */
using Xamarin.Forms;

namespace CalreRel.Core.VideoLibrary
{
    public class UriVideoSource : VideoSource
    {
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(UriVideoSource), default(string));

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set
            {
                // An unchanged value, compared ordinally, skips both SetValue and the extra
                // property-changed call.
                if (string.Equals(Uri, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(UriProperty, value);
                OnPropertyChanged(nameof(Uri));
            }
        }
    }
}
