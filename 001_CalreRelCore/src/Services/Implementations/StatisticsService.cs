/*
 * Fetches test results, report data and select-list options from the statistics endpoints of the
 * web API as JSON. Every method follows one pattern: it appends an action segment to BaseUri, adds
 * query parameters and the token via SetToken, then deserializes the response. On a
 * FlurlHttpException, the inherited ConnectionProblem check decides whether the same call is made
 * again. Otherwise the method returns null, so callers must handle a null result.
 */
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.ExamReport;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Implementations
{
    public class StatisticsService : BaseService, IStatisticsService
    {
        /// <summary>
        /// Shared root for every request in this class; each method appends one action name to it,
        /// for example GetUserTestResults.
        /// </summary>
        private static readonly string BaseUri = $"{Constants.BaseUrl}/MepStatistics/Statistics";
        /// <summary>
        /// classId and lessonId are optional filters. With NullValueHandling.Ignore, a null value
        /// is left out of the query string rather than sent empty. For example, userId 5, classId
        /// null and lessonId 3 produce only userId=5&amp;lessonId=3.
        /// </summary>
        public async Task<List<UserTestResultModel>> GetUserTestResultList(int userId, int? classId, int? lessonId)
        {
            try
            {
                return await BaseUri.AppendPathSegment("GetUserTestResults").SetQueryParams(new { userId, classId, lessonId }, Flurl.NullValueHandling.Ignore).SetToken().GetJsonAsync<List<UserTestResultModel>>();
            }
            catch (FlurlHttpException ex)
            {
                // The retry calls this method again with the same arguments. It repeats as long as
                // ConnectionProblem answers true, and each further failure comes back through this
                // same catch.
                if (await ConnectionProblem(ex))
                {
                    return await GetUserTestResultList(userId, classId, lessonId);
                }
                // Null, not an empty list, marks a failed request that was not retried. Exceptions
                // other than FlurlHttpException are not caught here and reach the caller.
                return null;
            }
        }
        public async Task<ObservableCollection<SelectListItem>> GetClassSelectList()
        {
            try
            {
                return await BaseUri.AppendPathSegment("GetClassSelectList").SetToken().GetJsonAsync<ObservableCollection<SelectListItem>>();
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetClassSelectList();
                }
                return null;
            }
        }
        public async Task<ObservableCollection<SelectListItem>> GetLessonSelectList()
        {
            try
            {
                return await BaseUri.AppendPathSegment("GetLessonSelectList").SetToken().GetJsonAsync<ObservableCollection<SelectListItem>>();
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetLessonSelectList();
                }
                return null;
            }
        }
        public async Task<StudentGeneralReportModel> GetUserReports()
        {
            try
            {
                // No query parameters are sent, so the request carries only what SetToken adds to
                // the URL.
                return await BaseUri.AppendPathSegment("GetUserReports").SetToken().GetJsonAsync<StudentGeneralReportModel>();
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetUserReports();
                }
                return null;
            }
        }
        /// <summary>
        /// The fully qualified return type selects the ExamReport model rather than a type from the
        /// UserResult namespace.
        /// </summary>
        public async Task<Models.ExamReport.UserResultModel> GetUserResult(int resultId, int examId, bool isExternal)
        {
            try
            {
                // All three parameters are value types, so NullValueHandling.Ignore never drops
                // any of them here.
                return await BaseUri.AppendPathSegment("GetUserResult").SetQueryParams(new { resultId, examId, isExternal }, Flurl.NullValueHandling.Ignore).SetToken().GetJsonAsync<Models.ExamReport.UserResultModel>();
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetUserResult(resultId, examId, isExternal);
                }
                return null;
            }
        }
        public async Task<LessonStats> GetLessonReport(int examCategoryId, int lessonId)
        {
            try
            {
                return await BaseUri.AppendPathSegment("GetLessonReport").SetQueryParams(new { examCategoryId, lessonId }, Flurl.NullValueHandling.Ignore).SetToken().GetJsonAsync<LessonStats>();
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetLessonReport(examCategoryId, lessonId);
                }
                return null;
            }
        }
        public async Task<List<SelectExamModel>> GetExamSelectList()
        {
            try
            {
                return await BaseUri.AppendPathSegment("GetExamSelectList").SetToken().GetJsonAsync<List<SelectExamModel>>();
            }
            catch (FlurlHttpException ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetExamSelectList();
                }
                return null;
            }
        }
    }
}
