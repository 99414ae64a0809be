/*
 * Loads an optical form from a QR string and reads a sheet image stream against a QR string. It
 * also gets or saves user test results.
 */
using System.IO;
using System.Threading.Tasks;
using CalreRel.Core.Models.MobilOptik;
using CalreRel.Core.Models.UserResult;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IOpticalFormService
    {
        Task<OpticalFormModel> GetOpticalFormAsync(string qrString);
        Task<UserTestResultModel> GetTestResultAsync(int testResultId);
        Task<UserTestResultModel> SaveTestResult(UserTestResultModel examResult);
        Task<string> ReadOptic(string qr, MemoryStream sheet);
    }
}
