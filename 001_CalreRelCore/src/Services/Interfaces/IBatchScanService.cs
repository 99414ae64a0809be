/*
 * Declares batch result entry for exams. It lists exams, finds candidate students for an exam by
 * classroom or by school, and queries results through a filter parameter. It also saves one
 * student's finished exam and deletes a result by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRel.Core.Models.BatchScan;
using CalreRel.Core.Models.BatchScan.Params;
using CalreRel.Core.Models.OnlineExam;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IBatchScanService
    {
        Task<List<OnlineExamModel>> GetAllExams();
        Task<List<BathcScanUserModel>> GetClassRoomUsersByExamId(int examId, int classRoomId);
        Task<List<BathcScanUserModel>> GetStudentsBySchool(int examId);
        Task<BatchScanExamResultModel> GetAllExamResults(ExamResultFilterParam examResultFilterParam);
        Task<ResultStatus> SaveUserResult(FinishExamModel finishExamModel);
        Task<ResultStatus> DeleteExamResult(int id);
    }
}
