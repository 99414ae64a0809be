/*
 * Streams a file from a URL into the app's storage folder, reporting percentage progress and
 * honoring cancellation. DownloadFileAsync reads the headers first, then copies the body chunk by
 * chunk into the stream from OpenStream, and returns the written file's full path. Any failure,
 * including a non-success status or cancellation, is logged and becomes a null return.
 */
using CalreRel.Core.Services.Interfaces;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Implementations
{
    public class DownloadService : IDownloadService
    {
        private HttpClient _client;
        private readonly IFileService _fileService;
        /// <summary>
        /// Serves as both the read buffer length and the FileStream's internal buffer size: 4095
        /// bytes.
        /// </summary>
        private int bufferSize = 1024 * 4 - 1; // 4KB - 1

        public DownloadService(IFileService fileService)
        {
            _client = new HttpClient();
            _fileService = fileService;
        }

        public async Task<string> DownloadFileAsync(string url, string fileName, IProgress<double> progress, CancellationToken token)
        {
            try
            {
                // ResponseHeadersRead returns once headers arrive, so the body is streamed below
                // rather than buffered first.
                var response = await _client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);

                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception($"The request returned with HTTP status code {response.StatusCode}");
                }

                // Without a Content-Length header, total is -1 and no progress is reported.
                var total = response.Content.Headers.ContentLength ?? -1L;
                var canSendProgress = total != -1 && progress != null;

                string filePath = Path.Combine(_fileService.GetStorageFolderPath(), fileName);

                using (Stream fileStream = OpenStream(filePath))
                using (Stream stream = await response.Content.ReadAsStreamAsync())
                {
                    var totalRead = 0L;
                    var buffer = new byte[bufferSize];
                    var isMoreDataToRead = true;

                    do
                    {
                        token.ThrowIfCancellationRequested();

                        var read = await stream.ReadAsync(buffer, 0, buffer.Length, token);

                        if (read == 0)
                        {
                            isMoreDataToRead = false;
                        }
                        else
                        {
                            await fileStream.WriteAsync(buffer, 0, read);

                            totalRead += read;

                            if (canSendProgress)
                                progress.Report((totalRead * 1d) / (total * 1d) * 100);
                        }
                    } while (isMoreDataToRead);
                }

                return filePath;
            }
            catch (Exception ex)
            {
                Logs.Log(ex);
                return null;
            }
        }

        private Stream OpenStream(string path)
        {
            // FileMode.Create overwrites an existing file of the same name.
            return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize);
        }
    }
}
