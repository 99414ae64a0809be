/*
 * Declares classroom management: listing the user's classrooms, fetching or adding one, choosing
 * app classes and their branches, and moving students in or out. Students can be added in bulk
 * through StudentSelectModel or singly through StudentAddModel. The same StudentAddModel is also
 * used to register a new student.
 */
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.SchoolManagement;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalreRel.Core.Services.Interfaces
{
    public interface ISchoolManageService
    {
        Task<List<ClassRoomModel>> GetUserClassRooms();
        Task<ClassRoomModel> GetUserClassRoom(int classRoomId);
        Task<ObservableCollection<SelectListItem>> GetAppClasses();
        Task<ResultStatus> AddClassRoom(ClassRoomModel classRoomModel);
        /// <summary>
        /// Branches depend on an app class id taken from GetAppClasses.
        /// </summary>
        Task<ObservableCollection<SelectListItem>> GetBranches(int appClassId);
        /// <summary>
        /// The candidate list is scoped to a single classroom id.
        /// </summary>
        Task<ObservableCollection<SelectListItem>> GetSuitableUsersForClassRoom(int classRoomId);
        Task<ResultStatus> AddStudentsToClassRoom(StudentSelectModel students);
        Task<ResultStatus> AddStudentToClassRoom(StudentAddModel studentAddModel);
        Task<ResultStatus> RemoveStudentFromClassRoom(int classRoomId, int userId);
        Task<ResultStatus> RegisterStudent(StudentAddModel studentAddModel);
    }
}
