/*
 * Wraps the assignment endpoints of the web API. Each method appends an endpoint segment to
 * _baseUri, applies SetToken, sends ids as query values or a model as a JSON body, and returns the
 * deserialized reply. Only FlurlHttpException is caught, so any other exception reaches the
 * caller. On a caught failure, ConnectionProblem decides whether the same call is repeated with
 * the same arguments; otherwise the method returns null. Unlike ActivationCodeService, there is no
 * IsOnline check, local cache or toast here, so callers must treat null as failure.
 */
using Flurl;
using Flurl.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Assignments;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.Models.Books;

namespace CalreRel.Core.Services.Implementations
{
    public class AssignmentService : BaseService, IAssignmentService
    {
        /// <summary>
        /// Shared by every method; for example, GetUserAssignments posts to
        /// "{BaseUrl}/Assignments/Assignment/GetAssignmentsFiltered".
        /// </summary>
        private static readonly string _baseUri = $"{Constants.BaseUrl}/Assignments/Assignment";

        public async Task<List<AssignmentApiModel>> GetUserAssignments(AssignmentFilter filter)
        {
            try
            {
                // The filter is sent as the JSON body of a POST rather than as query values, so
                // whatever the filter model serializes is what the server sees.
                var response = await _baseUri
                                         .AppendPathSegment("GetAssignmentsFiltered")
                                         .SetToken()
                                         .PostJsonAsync(filter)
                                         .ReceiveJson<List<AssignmentApiModel>>();
                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    // A repeat runs the whole method again with the same filter; no repeat limit
                    // is set here, so any limit is up to ConnectionProblem.
                    return await GetUserAssignments(filter);
                }
                // A null return means the request failed; an empty list is what the server sent
                // back.
                return null;
            }
        }

        public async Task<AssignmentApiModel> GetAssignment(int assignmentId)
        {
            try
            {
                // assignmentId is an int, so NullValueHandling.Ignore never drops it: 7 gives
                // "?assignmentId=7", and 0 is still sent as "?assignmentId=0".
                var response = await _baseUri
                                            .AppendPathSegment("GetAssignment")
                                            .SetToken()
                                            .SetQueryParams(new { assignmentId }, NullValueHandling.Ignore)
                                            .GetJsonAsync<AssignmentApiModel>();
                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetAssignment(assignmentId);
                }
                return null;
            }
        }

        public async Task<AssignmentApiModel> GetAssignmentWithContents(int assignmentId)
        {
            try
            {
                // Takes the same query as GetAssignment but calls a different endpoint; both
                // replies deserialize into AssignmentApiModel.
                var response = await _baseUri
                                            .AppendPathSegment("GetAssignmentWithContents")
                                            .SetToken()
                                            .SetQueryParams(new { assignmentId }, NullValueHandling.Ignore)
                                            .GetJsonAsync<AssignmentApiModel>();
                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetAssignmentWithContents(assignmentId);
                }
                return null;
            }
        }

        public async Task<List<AssignmentClassRoomApiModel>> GetAssignmentClassRooms(int assignmentId)
        {
            try
            {
                var response = await _baseUri
                                         .AppendPathSegment("GetAssignmentClassRooms")
                                         .SetToken()
                                         .SetQueryParams(new { assignmentId }, NullValueHandling.Ignore)
                                         .GetJsonAsync<List<AssignmentClassRoomApiModel>>();

                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetAssignmentClassRooms(assignmentId);
                }
                return null;
            }
        }

        public async Task<List<AssignmentUserApiModel>> GetAssignmentClassRoomUsers(int assignmentId, int classRoomId, int testId)
        {
            try
            {
                // All three ints are always sent: assignmentId 5, classRoomId 2 and testId 0 yield
                // "?assignmentId=5&classRoomId=2&testId=0", so passing 0 does not omit a value.
                var response = await _baseUri
                                         .AppendPathSegment("GetAssignmentClassRoomUsers")
                                         .SetToken()
                                         .SetQueryParams(new { assignmentId, classRoomId, testId }, NullValueHandling.Ignore)
                                         .GetJsonAsync<List<AssignmentUserApiModel>>();

                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetAssignmentClassRoomUsers(assignmentId, classRoomId, testId);
                }
                return null;
            }
        }

        public async Task<ResultStatus> AddAssignment(AssignmentAddModel assignmentAddModel)
        {
            try
            {
                // Null means the request itself failed; a returned ResultStatus carries the
                // server's own answer about the added assignment.
                var response = await _baseUri
                                        .AppendPathSegment("AddAssignment")
                                        .SetToken()
                                        .PostJsonAsync(assignmentAddModel)
                                        .ReceiveJson<ResultStatus>();

                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    // A repeat posts the same body again, so the server can receive it more than
                    // once if the first attempt reached it.
                    return await AddAssignment(assignmentAddModel);
                }
                return null;
            }
        }

        public async Task<ResultStatus> SaveAssignmentResult(AssignmentSolveModel assignmentSolveModel)
        {
            try
            {
                // The solve model is posted as JSON; as with AddAssignment, a caught failure can
                // lead to the same body being sent again.
                var response = await _baseUri
                        .AppendPathSegment("SaveAssignmentResult")
                        .SetToken()
                        .PostJsonAsync(assignmentSolveModel)
                        .ReceiveJson<ResultStatus>();
                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await SaveAssignmentResult(assignmentSolveModel);
                }
                return null;
            }
        }

        public async Task<AssignmentResultModel> GetAssignmentResult(int assignmentId, int studentId)
        {
            try
            {
                var response = await _baseUri
                        .AppendPathSegment("GetAssignmentResult")
                        .SetToken()
                        .SetQueryParams(new { assignmentId, studentId }, NullValueHandling.Ignore)
                        .GetJsonAsync<AssignmentResultModel>();
                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetAssignmentResult(assignmentId, studentId);
                }
                return null;
            }
        }

        public async Task<AssignmentResultModel> GetAssignmentTestResult(int assignmentId, int testId, int studentId)
        {
            try
            {
                // Differs from GetAssignmentResult only by adding testId to the query, so
                // assignmentId 5, testId 3 and studentId 9 give
                // "?assignmentId=5&testId=3&studentId=9".
                var response = await _baseUri
                        .AppendPathSegment("GetAssignmentTestResult")
                        .SetToken()
                        .SetQueryParams(new { assignmentId, testId, studentId }, NullValueHandling.Ignore)
                        .GetJsonAsync<AssignmentResultModel>();
                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetAssignmentTestResult(assignmentId, testId, studentId);
                }
                return null;
            }
        }

    }
}
