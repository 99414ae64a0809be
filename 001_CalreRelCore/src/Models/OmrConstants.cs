namespace CalreRel.Core.Models
{
    /// <summary>
    /// Size of the camera preview frames the corner squares are measured in; the scan pages scale
    /// squares from this size to their canvas.
    /// </summary>
    public static class OmrConstants
    {
        public const int CameraPreviewWidth = 1080;
        public const int CameraPreviewHeight = 1920;
    }
}
