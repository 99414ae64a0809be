namespace CalreRel.Core.Models
{
    /// <summary>Progress of a download; TotalBytes is 0 when the server sent no length.</summary>
    public class DownloadBytesProgress
    {
        public DownloadBytesProgress(string fileName, int bytesReceived, int totalBytes)
        {
            FileName = fileName;
            BytesReceived = bytesReceived;
            TotalBytes = totalBytes;
        }

        public string FileName { get; }
        public int BytesReceived { get; }
        public int TotalBytes { get; }

        public float PercentComplete => TotalBytes > 0 ? 100f * BytesReceived / TotalBytes : 0;
    }
}
