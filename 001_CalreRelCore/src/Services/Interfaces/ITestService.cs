/*
 * Gets and saves user test results, loads a test and its solve model, and fetches a question image
 * as a string.
 */
using System.Threading.Tasks;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Models.UserResult;

namespace CalreRel.Core.Services.Interfaces
{
    public interface ITestService
    {
        Task<UserTestResultModel> GetTestResultAsync(int testResultId);
        Task<UserTestResultModel> SaveTestResult(UserTestResultModel examResult);
        Task<TestSolveModel> GetTestSolveModel(int testId);
        Task<string> GetQuestionImage(int questionId);
        Task<TestModel> GetTestAsync(int testId);
    }
}
