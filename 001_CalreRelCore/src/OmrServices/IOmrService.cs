/*
 * Declares one operation that reads a scanned optical form from a bit matrix, using four corner
 * squares, a template form model and a folder.
 */
using CalreRel.Core.Models.MobilOptik;
using CalreRel.Core.Models;
using ZXing.Common;
using static CalreRel.Core.Models.MobilOptik.OpticalFormModel;

namespace CalreRel.Core.OmrServices
{
    public interface IOmrService
    {
        OpticalFormModel ReadOpticalForm(BitMatrix image, Square topLeft, Square topRight, Square bottomLeft, Square bottomRight, OpticalFormModel template, string folder);
    }
}
