/*
 * Sends a user exam score to the API and returns the raw HTTP response.
 */
using System.Net.Http;
using System.Threading.Tasks;
using CalreRel.Core.Models.UserResult;

namespace CalreRel.Core.Services
{
    public interface ICalculateScoreService
    {
        Task<HttpResponseMessage> SaveScoreToApi(UserExamResult userScore);
    }
}
