// Stand-in for Xamarin.Essentials' MediaPicker: the phone's camera. The phone answers a capture with
// the path of an image file (PhoneHooks.PickFile, asked with the title "Kamera ..."); null when cancelled.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public static class MediaPicker
    {
        public static bool IsCaptureSupported => true;

        public static async Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
        {
            var path = PhoneHooks.PickFile == null ? null : await PhoneHooks.PickFile("Kamera" + (options?.Title is string t ? ": " + t : ""));
            if (string.IsNullOrEmpty(path)) return null;
            if (!File.Exists(path)) throw new FileNotFoundException("No such file on the phone", path);
            return new FileResult(Path.GetFullPath(path));
        }
    }
}
