/*
 * Returns a fixed folder under the external storage root, creating it first;
 * Directory.CreateDirectory does nothing when the folder already exists.
 */
using CalreRel.Core.Services.Interfaces;
using System.IO;
using Android.OS;

namespace CalreRel.Droid.Services
{
    public class FileService : IFileService
    {
        public string GetStorageFolderPath()
        {
            string root = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Jalbevia Yayınları");
            Directory.CreateDirectory(root);
            return root;

        }
    }
}
