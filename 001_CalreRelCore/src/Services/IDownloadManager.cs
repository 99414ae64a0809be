/*
 * Downloads a URI to a named file; the void return reports no outcome.
 */
namespace CalreRel.Core.Services
{
    public interface IDownloadManager
    {
        void Download(string uri, string filename);
    }
}
