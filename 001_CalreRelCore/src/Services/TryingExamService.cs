/*
 * Client-side access to practice-exam data. It lists exam categories by page, fetches one exam by
 * numeric id or by unique string id, reads and saves user results, and fetches statistics and
 * chart series, each through one IRestClient call whose task goes straight back to the caller. Two
 * further methods return fixed data in already-completed tasks and make no request. The only state
 * is the injected client and the endpoint strings fixed from Constants.BaseUrl when the instance
 * is built, so no call depends on another having run first.
 */
using CalreRel.Core.Extensions;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.Options;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Rest.Interfaces;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime;
using System.Threading.Tasks;

namespace CalreRel.Core.Services
{
    public class TryingExamService : ITryingExamService
    {
        /// <summary>
        /// Set by the constructor and used by every method except the two that return fixed data.
        /// </summary>
        private readonly IRestClient _restClient;
        private readonly string _tryingExamCategories = $"{Constants.BaseUrl}/TryingExam/GetTryingExams";
        private readonly string _tryingExam = $"{Constants.BaseUrl}/TryingExam/GetTryingExam";
        /// <summary>
        /// This holds the same address as _tryingExam, so the two GetTryingExam overloads differ
        /// only in whether the request carries tryingExamId or uniqueId.
        /// </summary>
        private readonly string _tryingExamUniqueId = $"{Constants.BaseUrl}/TryingExam/GetTryingExam";
        /// <summary>
        /// Results are read from GetTryingExamResult but saved through SaveUserScore, so a
        /// UserExamResult is posted to a differently named endpoint from the one it is read back
        /// from.
        /// </summary>
        private readonly string _tryingExamResult = $"{Constants.BaseUrl}/UserResult/GetTryingExamResult";
        private readonly string _saveTryingExamResult = $"{Constants.BaseUrl}/UserResult/SaveUserScore";
        private readonly string _tryingExamResultList = $"{Constants.BaseUrl}/UserResult/GetUserTryingExamResults";
        private readonly string _userStatistics = $"{Constants.BaseUrl}/UserResult/GetUserStatistics";
        private readonly string _userScoresForChart = $"{Constants.BaseUrl}/UserResult/GetUserScoreChartModel";
        private readonly string _userNetsForChart = $"{Constants.BaseUrl}/UserResult/GetUserNetChartModel";

        public TryingExamService(IRestClient restClient)
        {
            _restClient = restClient;
        }

        public async Task<PagedResult<TryingExamCategoryModel>> GetTryingExamCategoriesAsync(AppBookFilter filter)
        {
            // The filter object itself is the request data. This is the only call in the class
            // that passes true then false for the two flags; the others use true,true or
            // false,true.
            var res = await _restClient
                .MakeApiCall<PagedResult<TryingExamCategoryModel>>(_tryingExamCategories, HttpMethod.Get, filter, true, false, "Yükleniyor");

            // The awaited page is returned as received, with no paging or filtering done on the
            // client.
            return res;
        }

        public Task<TryingExamModel> GetTryingExam(int tryingExamId)
        {
            // Overload resolution picks this version for an int argument, and the id is sent under
            // the name tryingExamId.
            return _restClient.MakeApiCall<TryingExamModel>(_tryingExam, HttpMethod.Get, new
            {
                tryingExamId = tryingExamId
            }, true, true, "Yükleniyor");
        }


        public Task<TryingExamModel> GetTryingExam(string uniqueId)
        {
            // For a string id. A null uniqueId is still sent, as a null property on the anonymous
            // object.
            return _restClient.MakeApiCall<TryingExamModel>(_tryingExamUniqueId, HttpMethod.Get, new
            {
                uniqueId = uniqueId
            }, true, true, "Yükleniyor");
        }


        public Task<UserExamResult> GetTryingExamResult(int tryingExamResultId)
        {
            // The single result is looked up by its own result id, not by exam id.
            return _restClient.MakeApiCall<UserExamResult>(_tryingExamResult, HttpMethod.Get, new
            {
                tryingExamResultId = tryingExamResultId
            }, true, true, "Yükleniyor");
        }


        public Task<MvxObservableCollection<UserExamResult>> GetUserTryingExamResultList()
        {
            // This call sends null as its data, as do the statistics and both chart calls, so no
            // id or filter is given to choose what comes back. The MvxObservableCollection result
            // raises change notifications when items are later added or removed.
            return _restClient.MakeApiCall<MvxObservableCollection<UserExamResult>>(_tryingExamResultList, HttpMethod.Get, null, false, true, "Yükleniyor");
        }

        public Task<UserStatisticsModel> GetUserStatistics()
        {
            // The statistics come back as one UserStatisticsModel rather than a list.
            return _restClient.MakeApiCall<UserStatisticsModel>(_userStatistics, HttpMethod.Get, null, false, true, "Yükleniyor");
        }



        public Task<HttpResponseMessage> SaveExamResult(UserExamResult examResult)
        {
            // The response is typed as HttpResponseMessage. If MakeApiCall throws before handing
            // back its task, null is returned in place of a task; faults inside the task reach the
            // caller's await.
            try
            {
                return _restClient.MakeApiCall<HttpResponseMessage>(_saveTryingExamResult, HttpMethod.Post, examResult, false, true, "Yükleniyor");
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// The score and net chart methods follow the same pattern, differing only in address and
        /// element type.
        /// </summary>
        public Task<MvxObservableCollection<UserScoreChartModel>> GetUserScoreChartModels()
        {
            return _restClient.MakeApiCall<MvxObservableCollection<UserScoreChartModel>>(_userScoresForChart, HttpMethod.Get, null, false, true, "Yükleniyor");
        }

        public Task<MvxObservableCollection<UserNetChartModel>> GetUserNetChartModels()
        {
            return _restClient.MakeApiCall<MvxObservableCollection<UserNetChartModel>>(_userNetsForChart, HttpMethod.Get, null, false, true, "Yükleniyor");
        }

        public Task<PagedResult<TryingExamCategoryModel>> GetMockedTryingExamCategories()
        {
            // Task.FromResult gives an already-completed task, so no request is made. The page
            // holds two categories: TYT with two exams and AYT with four. NextPage and
            // PreviousPage are both 0.
            return Task.FromResult(new PagedResult<TryingExamCategoryModel>()
            {
                RecordCount = 3,
                NextPage = 0,
                PreviousPage = 0,
                Items = new List<TryingExamCategoryModel>()
                {
                    new TryingExamCategoryModel()
                    {
                        // Apart from Exams, Name is the only field set on each category. Each exam
                        // gets a name, id, cover image address and info text.
                        Name="TYT",
                        Exams = new List<TryingExamModel>()
                        {
                            new TryingExamModel()
                            {
                                // IsSolved is set only on the second TYT entry, so the first
                                // category holds one solved and one unsolved exam. Every other
                                // entry leaves IsSolved at its default.
                                TryingExamName = "TYT 1",
                                TryingExamId = 1,
                                CoverImageUrl = "http://bookstore.example/content/images/thumbs/0382320_yks-tyt-1-oturum-4-deneme_600.png",
                                Info = "Deneme hakkında kısa bilgi"

                            },
                            new TryingExamModel()
                            {
                                TryingExamName = "TYT 2",
                                TryingExamId = 2,
                                CoverImageUrl = "http://bookstore.example/content/images/thumbs/0382320_yks-tyt-1-oturum-4-deneme_600.png",
                                Info = "Deneme hakkında kısa bilgi",
                                IsSolved = true

                            }
                        }
                    },
                    new TryingExamCategoryModel()
                    {
                        Name="AYT",
                        Exams = new List<TryingExamModel>()
                        {
                            new TryingExamModel()
                            {
                                TryingExamName = "AYT 1",
                                TryingExamId = 1,
                                CoverImageUrl = "http://bookstore.example/content/images/thumbs/0382320_yks-tyt-1-oturum-4-deneme_600.png",
                                Info = "Deneme hakkında kısa bilgi"

                            },
                            new TryingExamModel()
                            {
                                TryingExamName = "AYT 2",
                                TryingExamId = 1,
                                CoverImageUrl = "http://bookstore.example/content/images/thumbs/0382320_yks-tyt-1-oturum-4-deneme_600.png",
                                Info = "Deneme hakkında kısa bilgi"

                            },
                            new TryingExamModel()
                            {
                                TryingExamName = "AYT 3",
                                TryingExamId = 1,
                                CoverImageUrl = "http://bookstore.example/content/images/thumbs/0382320_yks-tyt-1-oturum-4-deneme_600.png",
                                Info = "Deneme hakkında kısa bilgi"
                            },
                            new TryingExamModel()
                            {
                                TryingExamName = "AYT 4",
                                TryingExamId = 1,
                                CoverImageUrl = "http://bookstore.example/content/images/thumbs/0382320_yks-tyt-1-oturum-4-deneme_600.png",
                                Info = "Deneme hakkında kısa bilgi"

                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The argument is wrapped in an already-completed task and returned as the same instance.
        /// A null argument gives a completed task whose result is null.
        /// </summary>
        public Task<TryingExamModel> GetMockedTryingExam(TryingExamModel tryingExamModel)
        {
            Random rnd = new Random();
            List<QuestionModel> tyt_turkce_matematik = new List<QuestionModel>();
            for (int i = 1; i < 41; i++)
            {
                tyt_turkce_matematik.Add(new QuestionModel(5)
                {
                    QuestionId = i,
                    QuestionNumber = i,
                    CorrectAnswer = OptionGroup.AllOptions[rnd.Next(5)]
                });
            }


            List<QuestionModel> tyt_fen_bilgisi = new List<QuestionModel>();
            for (int i = 1; i < 21; i++)
            {
                tyt_fen_bilgisi.Add(new QuestionModel(5)
                {
                    QuestionId = i,
                    QuestionNumber = i,
                    CorrectAnswer = OptionGroup.AllOptions[rnd.Next(5)]
                });
            }

            List<QuestionModel> tyt_sosyal_bilgisi = new List<QuestionModel>();
            for (int i = 1; i < 41; i++)
            {
                tyt_sosyal_bilgisi.Add(new QuestionModel(5)
                {
                    QuestionId = i,
                    QuestionNumber = i,
                    CorrectAnswer = OptionGroup.AllOptions[rnd.Next(5)]
                });
            }

            List<QuestionModel> tyt_bolum4 = new List<QuestionModel>();
            for (int i = 1; i < 21; i++)
            {
                tyt_bolum4.Add(new QuestionModel(5)
                {
                    QuestionId = i,
                    QuestionNumber = i,
                    CorrectAnswer = OptionGroup.AllOptions[rnd.Next(5)]
                });
            }

            return Task.FromResult(tryingExamModel);
        }
    }
}
