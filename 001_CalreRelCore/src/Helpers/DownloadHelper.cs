/*
 * Downloads a URL as a stream in fixed-size chunks, counting bytes and optionally reporting
 * cumulative progress after each chunk; it returns the total number of bytes read.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using CalreRel.Core.Models;
using CalreRel.Core.Models.Common;

namespace CalreRel.Core.Helpers
{
	/// <summary>
    /// Represents a download helper.
    /// </summary>
    public class DownloadHelper
    {
        public static readonly int BufferSize = 4096;
		public static async Task<int> CreateDownloadTask(string urlToDownload, IProgress<DownloadBytesProgress> progessReporter)
		{
			int receivedBytes = 0;
			int totalBytes = 0;

			WebClient client = new WebClient();

			using (var stream = await client.OpenReadTaskAsync(urlToDownload))
			{
				var buffer = new byte[BufferSize];

				// If Content-Length is missing or unparsable, TryParse leaves totalBytes at 0, so
				// progress reports then carry a total of 0.
				Int32.TryParse(client.ResponseHeaders[HttpResponseHeader.ContentLength], out totalBytes);

				while (true)
				{
					var bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length);

					if (bytesRead == 0)
					{
						await Task.Yield();
						break;
					}

					// For a 10000-byte body read in full 4096-byte chunks, reports carry 4096,
					// 8192, then 10000; a read may return fewer bytes.
					receivedBytes += bytesRead;

					if (progessReporter != null)
					{
						DownloadBytesProgress args = new DownloadBytesProgress(urlToDownload, receivedBytes, totalBytes);
						progessReporter.Report(args);
					}
				}
			}

		   return receivedBytes;
		}
    }
}
