/*
 * A video source that points at a resource through its Path string, which is held in a bindable
 * property.
 */
using Xamarin.Forms;

namespace CalreRel.Core.VideoLibrary
{
    public class ResourceVideoSource : VideoSource
    {
        public static readonly BindableProperty PathProperty =
            BindableProperty.Create(nameof(Path), typeof(string), typeof(ResourceVideoSource), default(string));

        public string Path
        {
            get => (string)GetValue(PathProperty);
            set
            {
                // Setting an ordinally equal string is ignored, but "a.mp4" and "A.mp4" differ, so
                // the second would be stored and announced.
                if (string.Equals(Path, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(PathProperty, value);
                OnPropertyChanged(nameof(Path));
            }
        }
    }
}
