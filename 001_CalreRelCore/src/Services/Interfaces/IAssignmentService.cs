/*
 * Declares assignment operations: fetching one assignment with or without its contents, its
 * classrooms, and each classroom's users per test. It also adds assignments, saves a solution, and
 * reads results per student or per test.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRel.Core.Models.Assignments;
using CalreRel.Core.Models.Books;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IAssignmentService
    {
        Task<AssignmentApiModel> GetAssignment(int assignmentId);
        Task<AssignmentApiModel> GetAssignmentWithContents(int assignmentId);
        Task<List<AssignmentClassRoomApiModel>> GetAssignmentClassRooms(int assignmentId);
        /// <summary>
        /// Users are narrowed by assignment, classroom and test together, so all three ids are
        /// needed.
        /// </summary>
        Task<List<AssignmentUserApiModel>> GetAssignmentClassRoomUsers(int assignmentId, int classRoomId, int testId);
        Task<ResultStatus> AddAssignment(AssignmentAddModel assignmentAddModel);
        Task<ResultStatus> SaveAssignmentResult(AssignmentSolveModel assignmentSolveModel);
        Task<AssignmentResultModel> GetAssignmentResult(int assignmentId, int studentId);
        Task<AssignmentResultModel> GetAssignmentTestResult(int assignmentId, int testId, int studentId);
        /// <summary>
        /// Filtering is passed as one AssignmentFilter object instead of separate arguments.
        /// </summary>
        Task<List<AssignmentApiModel>> GetUserAssignments(AssignmentFilter filter);
    }
}
