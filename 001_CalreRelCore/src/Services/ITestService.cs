/*
 * Reads a user test result by id and saves one, and each call returns a UserTestResultModel.
 */
using CalreRel.Core.Models.UserResult;
using System.Threading.Tasks;

namespace CalreRel.Core.Services
{
    public interface ITestService
    {
        Task<UserTestResultModel> GetTestResultAsync(int testResultId);
        Task<UserTestResultModel> SaveTestResult(UserTestResultModel examResult);
    }
}
