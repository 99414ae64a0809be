/*
 * Works on ZXing BitMatrix images located by four corner Squares. One member transforms the form
 * image, and the other reads it against a template and a folder.
 */
using CalreRel.Core.Models.MobilOptik;
using CalreRel.Core.Models;
using ZXing.Common;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IOmrService
    {
        OpticalFormModel ReadOpticalForm(BitMatrix image, Square topLeft, Square topRight, Square bottomLeft,
                                                                       Square bottomRight, OpticalFormModel template, string folder);
        BitMatrix OpticalFormTransForm(BitMatrix image, Square topLeft, Square topRight, Square bottomLeft, Square bottomRight);
    }
}
