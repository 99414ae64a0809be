/*
 * Downloads a URL to a named file asynchronously, reports progress as a double, can be cancelled
 * by token, and returns a string.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IDownloadService
    {
        Task<string> DownloadFileAsync(string url, string fileName, IProgress<double> progress,
            CancellationToken token);
    }
}
