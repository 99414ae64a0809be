/*
 * A video source that names a file through the File string, which is stored in a bindable
 * property.
 */
using Xamarin.Forms;

namespace CalreRel.Core.VideoLibrary
{
    public class FileVideoSource : VideoSource
    {
        public static readonly BindableProperty FileProperty =
            BindableProperty.Create(nameof(File), typeof(string), typeof(FileVideoSource), default(string));

        public string File
        {
            get => (string)GetValue(FileProperty);
            set
            {
                // The check is ordinal and case-sensitive: assigning the current value again does
                // nothing, so no change notification is raised.
                if (string.Equals(File, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(FileProperty, value);
                OnPropertyChanged(nameof(File));
            }
        }
    }
}
