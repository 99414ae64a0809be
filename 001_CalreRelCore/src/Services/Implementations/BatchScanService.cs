/*
 * Talks to the batch-scan part of the online-exam API, reading exams, student lists and results,
 * and writing or removing single results. Each method follows one pattern: append an endpoint
 * segment to BaseUri, apply SetToken, send ids as query values or a model as JSON, and return the
 * deserialized reply. Only FlurlHttpException is caught. On a caught failure, ConnectionProblem
 * decides whether the same call is repeated; otherwise null is returned. There is no offline
 * check, cache or user message here.
 */
using Flurl;
using Flurl.Http;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.BatchScan;
using CalreRel.Core.Models.BatchScan.Params;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Services.Interfaces;

namespace CalreRel.Core.Services.Implementations
{
    public class BatchScanService : BaseService, IBatchScanService
    {
        /// <summary>
        /// Shared by all calls; for example, GetAllExams requests
        /// "{BaseUrl}/OnlineExam/BatchScan/GetAllExams".
        /// </summary>
        private static readonly string BaseUri = $"{Constants.BaseUrl}/OnlineExam/BatchScan";

        public async Task<List<OnlineExamModel>> GetAllExams()
        {
            try
            {
                var response = await BaseUri
                                            .AppendPathSegment("GetAllExams")
                                            .SetToken()
                                            .GetJsonAsync<List<OnlineExamModel>>();
                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetAllExams();
                }
                // Null here means the request failed, so callers cannot confuse it with an empty
                // exam list.
                return null;
            }
        }

        public async Task<List<BathcScanUserModel>> GetClassRoomUsersByExamId(int examId, int classRoomId)
        {
            try
            {
                // The path uses the singular "GetClassRoomUserByExamId", not the method's name, so
                // the URL stays as written even if the method is renamed. Both ints are always
                // sent, so examId 4 and classRoomId 12 give "?examId=4&classRoomId=12".
                var response = await BaseUri
                                            .AppendPathSegment("GetClassRoomUserByExamId")
                                            .SetToken()
                                            .SetQueryParams(new { examId, classRoomId }, NullValueHandling.Ignore)
                                            .GetJsonAsync<List<BathcScanUserModel>>();
                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetClassRoomUsersByExamId(examId, classRoomId);
                }
                return null;
            }
        }
        public async Task<List<BathcScanUserModel>> GetStudentsBySchool(int examId)
        {
            try
            {
                // Only examId goes in the query; no school id is passed by this method.
                var response = await BaseUri
                                            .AppendPathSegment("GetStudentsBySchool")
                                            .SetToken()
                                            .SetQueryParams(new { examId }, NullValueHandling.Ignore)
                                            .GetJsonAsync<List<BathcScanUserModel>>();
                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetStudentsBySchool(examId);
                }
                return null;
            }
        }

        public async Task<BatchScanExamResultModel> GetAllExamResults(ExamResultFilterParam examResultFilterParam)
        {
            try
            {
                // The filter is posted as JSON, and the reply is read as a single
                // BatchScanExamResultModel rather than a list.
                var response = await BaseUri
                                        .AppendPathSegment("GetAllExamResults")
                                        .SetToken()
                                        .PostJsonAsync(examResultFilterParam)
                                        .ReceiveJson<BatchScanExamResultModel>();
                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetAllExamResults(examResultFilterParam);
                }
                return null;
            }
        }

        public async Task<ResultStatus> SaveUserResult(FinishExamModel finishExamModel)
        {
            try
            {
                // If ConnectionProblem leads to a repeat, finishExamModel is posted again, so the
                // server can get the same result twice if the first attempt reached it.
                var response = await BaseUri
                                            .AppendPathSegment("SaveUserResult")
                                            .SetToken()
                                            .PostJsonAsync(finishExamModel)
                                            .ReceiveJson<ResultStatus>();
                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await SaveUserResult(finishExamModel);
                }
                return null;
            }
        }

        public async Task<ResultStatus> DeleteExamResult(int id)
        {
            try
            {
                // A POST with no body: the id travels only in the query, so 31 gives "?id=31", and
                // the outcome is read from the returned ResultStatus.
                var response = await BaseUri
                                        .AppendPathSegment("DeleteExamResult")
                                         .SetToken()
                                         .SetQueryParams(new { id }, NullValueHandling.Ignore)
                                         .PostAsync(null)
                                         .ReceiveJson<ResultStatus>();
                return response;
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await DeleteExamResult(id);
                }
                return null;
            }
        }
    }
}
