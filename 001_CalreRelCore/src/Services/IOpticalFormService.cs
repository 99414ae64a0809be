/*
 * Loads an optical form from a QR string and reads or saves user test results. It has the same two
 * test-result members as ITestService.
 */
using CalreRel.Core.Models.MobilOptik;
using CalreRel.Core.Models.UserResult;
using System.Threading.Tasks;

namespace CalreRel.Core.Services
{
    public interface IOpticalFormService
    {
        Task<OpticalFormModel> GetOpticalFormAsync(string qrString);
        Task<UserTestResultModel> GetTestResultAsync(int testResultId);
        Task<UserTestResultModel> SaveTestResult(UserTestResultModel examResult);
    }
}
