using System.Collections.Generic;
using ZXing;
using ZXing.Common;

namespace CalreRel.Core.Models
{
    /// <summary>
    /// One analysed camera frame of an answer sheet: its black/white bits, the sheet's QR code and
    /// the four corner squares (top-left, top-right, bottom-left, bottom-right) once all are found.
    /// QrCodeType is set after the sheet has been read.
    /// </summary>
    public class OmrResult
    {
        public bool IsDetected { get; set; }
        public BitMatrix BitMatrix { get; set; }
        public Result QrResult { get; set; }
        public List<Square> OpticalFormPoints { get; set; } = new List<Square>();
        public QrCodeType QrCodeType { get; set; }
    }
}
