/*
 * Saves a calculated score carried in a UserExamResult and lists score calculation models for one
 * class id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRel.Core.Models.CalculateScore;
using CalreRel.Core.Models.UserResult;

namespace CalreRel.Core.Services.Interfaces
{
    public interface ICalculateScoreService
    {
        Task<ResultStatus> SaveCalculatedScore(UserExamResult userScore);
        Task<List<CalculateScoreModel>> GetCalculateScoreModels(int classId);
    }
}
