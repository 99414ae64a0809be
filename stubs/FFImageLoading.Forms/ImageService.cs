// Stand-in for the FFImageLoading image service (not served by any registry here): LoadUrl(...)
// builds a task; PreloadAsync fetches the URL into a disk cache folder, AsPNGStreamAsync decodes the
// image and re-encodes it as PNG with SkiaSharp, InvalidateCacheEntryAsync deletes the cached file.
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using SkiaSharp;

namespace FFImageLoading.Cache
{
    public enum CacheType { Disk }
}

namespace FFImageLoading.Work
{
    /// <summary>XAML gives names (Highest) or numbers (2147483647).</summary>
    [Xamarin.Forms.TypeConverter(typeof(LoadingPriorityConverter))]
    public enum LoadingPriority { Normal = 0, High = 50, Highest = int.MaxValue }

    public class LoadingPriorityConverter : Xamarin.Forms.TypeConverter
    {
        public override object ConvertFromInvariantString(string value) =>
            Enum.Parse(typeof(LoadingPriority), value.Trim(), true);
    }

    /// <summary>A transformation applied to a loaded bitmap.</summary>
    public interface ITransformation
    {
        SKBitmap Transform(SKBitmap source);
    }

    public class TaskParameter
    {
        readonly ImageService _service;
        readonly string _url;
        readonly TimeSpan? _duration;
        CacheType? _cache;

        internal TaskParameter(ImageService service, string url, TimeSpan? duration)
        {
            _service = service; _url = url; _duration = duration;
        }

        public LoadingPriority Priority { get; private set; }

        public TaskParameter WithPriority(LoadingPriority priority) { Priority = priority; return this; }
        public TaskParameter WithCache(CacheType cacheType) { _cache = cacheType; return this; }

        /// <summary>Downloads the image into the disk cache unless a fresh copy is already there.</summary>
        public async Task PreloadAsync() => await _service.GetBytesAsync(_url, _duration, true);

        /// <summary>The image decoded and encoded again as PNG.</summary>
        public async Task<Stream> AsPNGStreamAsync()
        {
            var bytes = await _service.GetBytesAsync(_url, _duration, _cache.HasValue);
            using (var bitmap = SKBitmap.Decode(bytes) ?? throw new InvalidDataException("Not an image: " + _url))
            using (var image = SKImage.FromBitmap(bitmap))
            using (var png = image.Encode(SKEncodedImageFormat.Png, 100))
                return new MemoryStream(png.ToArray());
        }
    }
}

namespace FFImageLoading
{
    public interface IImageService
    {
        TaskParameter LoadUrl(string url, TimeSpan? cacheDuration = null);
        Task InvalidateCacheEntryAsync(string key, CacheType cacheType, bool removeSimilar = false);
    }

    public class ImageService : IImageService
    {
        static readonly HttpClient Http = new HttpClient();

        public static IImageService Instance { get; } = new ImageService();

        /// <summary>Where PreloadAsync keeps downloaded images (one file per URL).</summary>
        public static string CacheFolder { get; set; } = Path.Combine(Path.GetTempPath(), "CalreRel", "image-cache");

        /// <summary>The cache file of a URL (it exists only once the URL was preloaded).</summary>
        public static string GetCachePath(string url) => Path.Combine(CacheFolder,
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url ?? ""))).ToLowerInvariant());

        /// <summary>Phone hook: where a URL is fetched from (the phone points the app's other hosts at its server); the cache stays keyed by the URL.</summary>
        public static Func<string, string> MapUrl { get; set; } = url => url;

        public TaskParameter LoadUrl(string url, TimeSpan? cacheDuration = null) =>
            new TaskParameter(this, url, cacheDuration);

        /// <summary>Deletes the cached file of the key (removeSimilar is not used: files are keyed by exact URL).</summary>
        public Task InvalidateCacheEntryAsync(string key, CacheType cacheType, bool removeSimilar = false)
        {
            var path = GetCachePath(key);
            if (File.Exists(path)) File.Delete(path);
            return Task.CompletedTask;
        }

        internal async Task<byte[]> GetBytesAsync(string url, TimeSpan? duration, bool store)
        {
            if (string.IsNullOrEmpty(url)) throw new ArgumentException("No image URL.", nameof(url));
            var path = GetCachePath(url);
            var maxAge = duration ?? TimeSpan.FromDays(30);
            if (File.Exists(path) && File.GetLastWriteTimeUtc(path) + maxAge > DateTime.UtcNow)
                return await File.ReadAllBytesAsync(path);
            byte[] bytes = Uri.TryCreate(MapUrl(url), UriKind.Absolute, out var uri) && (uri.Scheme == "http" || uri.Scheme == "https")
                ? await Http.GetByteArrayAsync(uri)
                : await File.ReadAllBytesAsync(uri?.IsFile == true ? uri.LocalPath : url);
            if (store)
            {
                Directory.CreateDirectory(CacheFolder);
                await File.WriteAllBytesAsync(path, bytes);
            }
            return bytes;
        }
    }
}
