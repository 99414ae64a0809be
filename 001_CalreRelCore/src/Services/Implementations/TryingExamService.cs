/*
 * Gives the app one place to reach the trying-exam, user-result and online-exam endpoints through
 * the injected IRestClient. Each network method passes MakeApiCall a fixed URL, an HTTP method, a
 * payload, two boolean flags and the same loading text, and returns the type it asks the client to
 * produce. The payload is an anonymous object, a model or null. The only state is the client and
 * the URL strings, all set at construction and never reassigned. Two mock methods build data in
 * memory instead and return already-completed tasks without touching the client.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Options;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Rest;
using CalreRel.Core.Rest.Interfaces;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Services.Implementations
{
    public class TryingExamService : ITryingExamService
    {
        /// <summary>
        /// Every network call goes through this client, so a null passed to the constructor only
        /// surfaces as a NullReferenceException on the first call.
        /// </summary>
        private readonly IRestClient _restClient;

        /// <summary>
        /// Each endpoint address is built once per instance by appending a path to
        /// Constants.BaseUrl.
        /// </summary>
        private readonly string _tryingExamCategories = Constants.BaseUrl + "/TryingExam/GetTryingExams";
        private readonly string _tryingExam = Constants.BaseUrl + "/TryingExam/GetTryingExam";
        /// <summary>
        /// Same path as _tryingExam, so the two GetTryingExam overloads differ only in the payload
        /// they send.
        /// </summary>
        private readonly string _tryingExamUniqueId = Constants.BaseUrl + "/TryingExam/GetTryingExam";
        private readonly string _tryingExamResult = Constants.BaseUrl + "/UserResult/GetTryingExamResult";
        private readonly string _saveTryingExamResult = Constants.BaseUrl + "/UserResult/SaveUserScore";
        private readonly string _tryingExamResultList = Constants.BaseUrl + "/UserResult/GetUserTryingExamResults";
        private readonly string _userStatistics = Constants.BaseUrl + "/UserResult/GetUserStatistics";
        private readonly string _userScoresForChart = Constants.BaseUrl + "/UserResult/GetUserScoreChartModel";
        private readonly string _userNetsForChart = Constants.BaseUrl + "/UserResult/GetUserNetChartModel";

        /// <summary>
        /// Marked static so the instance field initializers below may read it, because C# does not
        /// let one instance field initializer refer to another instance field.
        /// </summary>
        private static readonly string _onlineExamBaseUri = Constants.BaseUrl + "/OnlineExam/OnlineExamMobile";
        private readonly string _getOnlineExamList = _onlineExamBaseUri + "/GetAllOnlineExams";
        private readonly string _getOnlineExam = _onlineExamBaseUri + "/GetOnlineExam";
        private readonly string _getQuestion = _onlineExamBaseUri + "/GetQuestion";
        private readonly string _finishExam = _onlineExamBaseUri + "/FinishExam";
        private readonly string _getExamResult = _onlineExamBaseUri + "/GetExamResult";
        private readonly string _checkActivationCode = _onlineExamBaseUri + "/CheckActivationCode";
        private readonly string _deleteExamResult = _onlineExamBaseUri + "/DeleteExamResult";

        public TryingExamService(IRestClient restClient)
        {
            _restClient = restClient;
        }

        /// <summary>
        /// The filter object itself is sent as the payload, and the awaited result is passed
        /// straight back.
        /// </summary>
        public async Task<PagedResult<TryingExamCategoryModel>> GetTryingExamCategoriesAsync(AppBookFilter filter)
        {
            return await _restClient.MakeApiCall<PagedResult<TryingExamCategoryModel>>(_tryingExamCategories, HttpMethod.Get,
                filter, true,false, "Yükleniyor");
        }
        /// <summary>
        /// Returns the client's task without awaiting it, so an exception thrown synchronously by
        /// MakeApiCall escapes from this call itself rather than from the task.
        /// </summary>
        public Task<TryingExamModel> GetTryingExam(int tryingExamId)
        {
            return _restClient.MakeApiCall<TryingExamModel>(_tryingExam, HttpMethod.Get,
                new {TryingExamId = tryingExamId}, true, true, "Yükleniyor");
        }

        /// <summary>
        /// The anonymous object's property takes its name, uniqueId, from the parameter, and that
        /// is the name the payload carries.
        /// </summary>
        public Task<TryingExamModel> GetTryingExam(string uniqueId)
        {
            return _restClient.MakeApiCall<TryingExamModel>(_tryingExamUniqueId, HttpMethod.Get,
                new {uniqueId}, true, true, "Yükleniyor");
        }

        public Task<UserExamResult> GetTryingExamResult(int tryingExamResultId)
        {
            return _restClient.MakeApiCall<UserExamResult>(_tryingExamResult, HttpMethod.Get,
                new { tryingExamResultId = tryingExamResultId }, true, true, "Yükleniyor");
        }
        /// <summary>
        /// recordCount is always sent as a property, and it holds null when the caller passes none.
        /// </summary>
        public Task<MvxObservableCollection<UserExamResult>> GetUserTryingExamResultList(int? recordCount = null)
        {
            return _restClient.MakeApiCall<MvxObservableCollection<UserExamResult>>(_tryingExamResultList, HttpMethod.Get,
                new { recordCount = recordCount }, true, true, "Yükleniyor");
        }

        public Task<UserStatisticsModel> GetUserStatistics()
        {
            return _restClient.MakeApiCall<UserStatisticsModel>(_userStatistics, HttpMethod.Get,
                null, false, true, "Yükleniyor");
        }

        /// <summary>
        /// The catch sees only exceptions thrown while MakeApiCall starts, and in that case this
        /// method returns null instead of a task. Failures inside the returned task reach whoever
        /// awaits it, so callers must handle both a null return and a faulted task.
        /// </summary>
        public Task<HttpResponseMessage> SaveExamResult(UserExamResult examResult)
        {
            try
            {
                return _restClient.MakeApiCall<HttpResponseMessage>(_saveTryingExamResult, HttpMethod.Post,
                    examResult, false, true, "Yükleniyor");
            }
            catch (Exception)
            {
                return null;
            }
        }

        public Task<MvxObservableCollection<UserScoreChartModel>> GetUserScoreChartModels()
        {
            return _restClient.MakeApiCall<MvxObservableCollection<UserScoreChartModel>>(_userScoresForChart, HttpMethod.Get,
                null, false, true,"Yükleniyor");
        }

        public Task<MvxObservableCollection<UserNetChartModel>> GetUserNetChartModels()
        {
            return _restClient.MakeApiCall<MvxObservableCollection<UserNetChartModel>>(_userNetsForChart, HttpMethod.Get,
                null, false,  true,"Yükleniyor");
        }

        /// <summary>
        /// Builds two categories in memory, one with two exams and one with four. It wraps them in
        /// an already-completed task, so callers can await it exactly like the network version.
        /// </summary>
        public Task<PagedResult<TryingExamCategoryModel>> GetMockedTryingExamCategories()
        {
            var pagedResult = new PagedResult<TryingExamCategoryModel>
            {
                RecordCount = 3,
                NextPage = 0,
                PreviousPage = 0,
                Items = new List<TryingExamCategoryModel>()
                {
                    new TryingExamCategoryModel()
                    {
                        Name = "TYT",
                        Exams = new List<TryingExamModel>()
                        {
                            new TryingExamModel()
                            {
                               TryingExamName = "TYT 1",
                               TryingExamId = 1,
                               CoverImageUrl = "http://publisher.example/content/images/thumbs/0382320_yks-tyt-1-oturum-4-deneme_600.png",
                               Info = "Deneme hakkında kısa bilgi",

                            },
                            new TryingExamModel()
                            {
                                TryingExamName = "TYT 2",
                                TryingExamId = 2,
                                CoverImageUrl = "http://publisher.example/content/images/thumbs/0382320_yks-tyt-1-oturum-4-deneme_600.png",
                                Info = "Deneme hakkında kısa bilgi",
                                IsSolved=true
                            }
                        }
                    },
                    new TryingExamCategoryModel()
                    {
                        Name = "AYT",
                        Exams = new List<TryingExamModel>()
                        {
                            new TryingExamModel()
                            {
                                TryingExamName = "AYT 1",
                                TryingExamId = 1,
                                CoverImageUrl = "http://publisher.example/content/images/thumbs/0382320_yks-tyt-1-oturum-4-deneme_600.png",
                                Info = "Deneme hakkında kısa bilgi",

                            },
                            new TryingExamModel()
                            {
                                TryingExamName = "AYT 2",
                                TryingExamId = 1,
                                CoverImageUrl = "http://publisher.example/content/images/thumbs/0382320_yks-tyt-1-oturum-4-deneme_600.png",
                                Info = "Deneme hakkında kısa bilgi",

                            },
                            new TryingExamModel()
                            {
                                TryingExamName = "AYT 3",
                                TryingExamId = 1,
                                CoverImageUrl = "http://publisher.example/content/images/thumbs/0382320_yks-tyt-1-oturum-4-deneme_600.png",
                                Info = "Deneme hakkında kısa bilgi",

                            },
                            new TryingExamModel()
                            {
                                TryingExamName = "AYT 4",
                                TryingExamId = 1,
                                CoverImageUrl = "http://publisher.example/content/images/thumbs/0382320_yks-tyt-1-oturum-4-deneme_600.png",
                                Info = "Deneme hakkında kısa bilgi",
                            }
                        }
                    }
                }
            };
            return Task.FromResult(pagedResult);
        }

        /// <summary>
        /// Hands back the passed model itself as a completed task. The question lists below use a
        /// Random created fresh on each call, so their correct answers differ from call to call.
        /// </summary>
        public Task<TryingExamModel> GetMockedTryingExam(TryingExamModel tryingExamModel)
        {
            var _random = new Random();

            var questionList = new ObservableCollection<QuestionModel>();
            // i runs from 1 to 40, so QuestionId and QuestionNumber both equal the 1-based
            // position. Random.Next(5) yields 0 to 4, which requires OptionGroup.AllOptions to
            // hold at least five options.
            for (int i = 1; i < 41; i++)
            {
                questionList.Add(new QuestionModel(5) { QuestionId = i, QuestionNumber = i, CorrectAnswer = OptionGroup.AllOptions[_random.Next(5)] });
            }

            var questionList1 = new ObservableCollection<QuestionModel>();
            // Same pattern with 20 questions; across the four lists the counts are 40, 20, 40 and
            // 20, each numbered from 1.
            for (int i = 1; i < 21; i++)
            {
                questionList1.Add(new QuestionModel(5) { QuestionId = i, QuestionNumber = i, CorrectAnswer = OptionGroup.AllOptions[_random.Next(5)] });
            }

            var questionList2 = new ObservableCollection<QuestionModel>();
            for (int i = 1; i < 41; i++)
            {
                questionList2.Add(new QuestionModel(5) { QuestionId = i, QuestionNumber = i, CorrectAnswer = OptionGroup.AllOptions[_random.Next(5)] });
            }

            var questionList3 = new ObservableCollection<QuestionModel>();
            for (int i = 1; i < 21; i++)
            {
                questionList3.Add(new QuestionModel(5) { QuestionId = i, QuestionNumber = i, CorrectAnswer = OptionGroup.AllOptions[_random.Next(5)] });
            }

            return Task.FromResult(tryingExamModel);
        }

        /// <summary>
        /// Fetches the whole list with a GET and no payload.
        /// </summary>
        public async Task<List<OnlineExamModel>> GetOnlineExamsAsync()
        {
            return await _restClient.MakeApiCall<List<OnlineExamModel>>(_getOnlineExamList, HttpMethod.Get,
                null, false, false, "Yükleniyor");
        }

        /// <summary>
        /// Sends the exam's GUID in a POST under the name GuidOfExam, the same payload shape that
        /// GetExamResult and DeleteScore use.
        /// </summary>
        public async Task<OnlineExamModel> GetOnlineExamAsync(Guid guid)
        {
            return await _restClient.MakeApiCall<OnlineExamModel>(_getOnlineExam, HttpMethod.Post,
                new { GuidOfExam = guid }, true, false, "Yükleniyor");
        }

        /// <summary>
        /// Posts the question id and asks the client to return the response as a string.
        /// </summary>
        public async Task<string> GetQuestionImage(int questionId)
        {
            return await _restClient.MakeApiCall<string>(_getQuestion, HttpMethod.Post,
                new { QuestionId = questionId }, true, true, "Yükleniyor");
        }

        /// <summary>
        /// The outcome comes back as a ResultStatus, so callers can read its IsSuccess and
        /// Description, which rank errors above warnings.
        /// </summary>
        public async Task<ResultStatus> FinishExam(FinishExamModel finishExamModel)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_finishExam, HttpMethod.Post, finishExamModel, false, true, "Yükleniyor");
        }

        public async Task<ExamResultModel> GetExamResult(Guid guid)
        {
            return await _restClient.MakeApiCall<ExamResultModel>(_getExamResult, HttpMethod.Post,
                new { GuidOfExam = guid }, true, true, "Yükleniyor");
        }

        /// <summary>
        /// Sends the code together with the exam id, and the answer comes back as a ResultStatus,
        /// as it does for FinishExam.
        /// </summary>
        public async Task<ResultStatus> CheckActivationCode(string activationCode, int examId)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_checkActivationCode, HttpMethod.Post, new { ActivationCode = activationCode, ExamId = examId }, true, true, "Yükleniyor");
        }

        /// <summary>
        /// Posts the exam GUID to the delete-result endpoint and returns the ResultStatus that the
        /// client produces.
        /// </summary>
        public async Task<ResultStatus> DeleteScore(Guid guid)
        {
            return await _restClient.MakeApiCall<ResultStatus>(_deleteExamResult, HttpMethod.Post, new { GuidOfExam = guid }, true, true, "Yükleniyor");
        }
    }
}
