/*
 * Models a video's origin as a URI, file or resource source. The attached converter turns XAML
 * strings into these sources, so a file source comes only from calling FromFile directly.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace CalreRel.Core.VideoLibrary
{
	[TypeConverter(typeof(VideoSourceConverter))]
	public abstract class VideoSource : Element
	{
		public static VideoSource FromUri(string uri) => new UriVideoSource { Uri = uri };

		public static VideoSource FromFile(string file) => new FileVideoSource { File = file };

		public static VideoSource FromResource(string path) => new ResourceVideoSource { Path = path };
	}

	public class VideoSourceConverter : TypeConverter
	{
		public override object ConvertFromInvariantString(string value)
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				// Absolute URIs other than the file scheme become URI sources. Relative paths and
				// file URIs fall through to resource sources.
				if (Uri.TryCreate(value, UriKind.Absolute, out Uri uri) && uri.Scheme != "file")
				{
					return VideoSource.FromUri(value);
				}
				else
				{
					return VideoSource.FromResource(value);
				}
			}
			throw new InvalidOperationException("Cannot convert null or whitespace to ImageSource");
		}
	}
}
