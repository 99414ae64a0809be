/*
 * Wraps the school-management endpoints of the remote API as typed async methods. Each method
 * forwards to IRestClient.MakeApiCall with a fixed endpoint URL, an HTTP verb, an optional
 * payload, two flags and the same trailing text and flag, and returns the result without changing
 * it. Nothing is shared between calls except the injected client and the URL strings, so the
 * methods can be called in any order. Reads use GET and return models or select lists, and changes
 * use POST and return a ResultStatus.
 */
using CalreRel.Core.Models.SchoolManagement;
using CalreRel.Core.Rest.Interfaces;
using CalreRel.Core.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRel.Core.Models.Common;
using System.Net.Http;
using System.Collections.ObjectModel;

namespace CalreRel.Core.Services.Implementations
{
    public class SchoolManageService : ISchoolManageService
    {
        private readonly IRestClient _restClient;

        /// <summary>
        /// Static so that the instance URL initializers below can read it; it is built from
        /// Constants.BaseUrl once, when the class is first used.
        /// </summary>
        private static readonly string _baseUri = Constants.BaseUrl + "/MySchool/SchoolManage";
        private readonly string _getUserClassRooms = _baseUri + "/GetUserClassRooms";
        private readonly string _getClassRoom = _baseUri + "/GetClassRoom";
        private readonly string _getAppClasses = _baseUri + "/GetAppClasses";
        private readonly string _addClassRoom = _baseUri + "/AddClassRoom";
        private readonly string _getBranches = _baseUri + "/GetBranches";
        private readonly string _getSuitableUsersForClassRoom = _baseUri + "/GetSuitableUsersForClassRoom";
        private readonly string _addStudentsToClassRoom = _baseUri + "/AddStudentsToClassRoom";
        private readonly string _addStudentToClassRoom = _baseUri + "/AddStudentToClassRoom";
        private readonly string _removeStudentFromClassRoom = _baseUri + "/RemoveStudentFromClassRoom";
        private readonly string _registerStudent = _baseUri + "/RegisterStudent";

        public SchoolManageService(IRestClient restClient)
        {
            // The client is not null-checked, so a null client fails only at the first method
            // call.
            _restClient = restClient;
        }

        public async Task<List<ClassRoomModel>> GetUserClassRooms()
        {
            return await _restClient.MakeApiCall<List<ClassRoomModel>>(_getUserClassRooms, HttpMethod.Get, null, false, false, "Yükleniyor", true);
        }

        public async Task<ClassRoomModel> GetUserClassRoom(int classRoomId)
        {
            // The id goes in an anonymous object with true as the first flag. Every call whose
            // payload is a set of scalar ids uses this shape, and calls passing null or a model
            // pass false.
            return await _restClient.MakeApiCall<ClassRoomModel>(_getClassRoom, HttpMethod.Get, new { classRoomId = classRoomId }, true, true, "Yükleniyor", true);
        }

        public async Task<ObservableCollection<SelectListItem>> GetAppClasses()
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getAppClasses, HttpMethod.Get, null, false, false, "Yükleniyor", true);
        }

        public async Task<ResultStatus> AddClassRoom(ClassRoomModel classRoomModel)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_addClassRoom, HttpMethod.Post, classRoomModel, false, false, "Yükleniyor", true);
        }

        public async Task<ObservableCollection<SelectListItem>> GetBranches(int appClassId)
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getBranches, HttpMethod.Get, new { appClassId = appClassId }, true, false, "Yükleniyor", true);
        }

        public async Task<ObservableCollection<SelectListItem>> GetSuitableUsersForClassRoom(int classRoomId)
        {
            return await _restClient.MakeApiCall<ObservableCollection<SelectListItem>>(_getSuitableUsersForClassRoom, HttpMethod.Get, new { classRoomId = classRoomId }, true, false, "Yükleniyor", true);
        }

        public async Task<ResultStatus> AddStudentsToClassRoom(StudentSelectModel students)
        {
            // Takes a whole selection model in one POST, unlike AddStudentToClassRoom, which sends
            // a single StudentAddModel.
            return await _restClient.MakeApiCall<ResultStatus>(_addStudentsToClassRoom, HttpMethod.Post, students, false, true, "Yükleniyor", true);
        }

        public async Task<ResultStatus> AddStudentToClassRoom(StudentAddModel student)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_addStudentToClassRoom, HttpMethod.Post, student, false, true, "Yükleniyor", true);
        }

        public async Task<ResultStatus> RemoveStudentFromClassRoom(int classRoomId, int userId)
        {
            // Removal uses POST, not DELETE, and carries both ids in one anonymous object.
            return await _restClient.MakeApiCall<ResultStatus>(_removeStudentFromClassRoom, HttpMethod.Post, new { classRoomId = classRoomId, userId = userId }, true, true, "Yükleniyor", true);
        }

        public async Task<ResultStatus> RegisterStudent(StudentAddModel student)
        {
            // Sends the same StudentAddModel type as AddStudentToClassRoom, but to the separate
            // RegisterStudent endpoint.
            return await _restClient.MakeApiCall<ResultStatus>(_registerStudent, HttpMethod.Post, student, false, true, "Yükleniyor", true);
        }
    }
}
