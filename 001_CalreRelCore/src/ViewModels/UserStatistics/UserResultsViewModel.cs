/*
 * Shows one user's test results, filtered by a class and a lesson chosen from two select lists.
 * Prepare stores the navigation parameter, and Initialize loads both lists, selects the first
 * entry of each and then fetches results once. After that, changing either selection writes its
 * IntValue into the shared Param and fetches again. Each fetch sets IsRefreshing, and the
 * UserTestResults setter sets IsNotFound and clears IsRefreshing. Picking a result loads its test
 * and full result and navigates to the result screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.UserStatistics.Params;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Models.Test;
using CalreRel.Core.AppContext;
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Navigation;
using CalreRel.Core.Services.Interfaces;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace CalreRel.Core.ViewModels.UserStatistics
{
    public partial class UserResultsViewModel : BaseViewModel<UserResultsParam>
    {
        private ObservableCollection<SelectListItem> _classes;
        /// <summary>
        /// Set only at the end of Initialize, so the first class and lesson can be selected without
        /// each starting its own fetch.
        /// </summary>
        private bool _initCompleted;
        private bool _isNotFound;
        private bool _isRefreshing;
        private ObservableCollection<SelectListItem> _lessons;
        private UserResultsParam _param;
        private SelectListItem _selectedClass;
        private SelectListItem _selectedLesson;
        private IStatisticsService _statisticsService;
        private ITestService _testService;
        private UserTestResultModel _userTestResult;
        private List<UserTestResultModel> _userTestResults;


        public UserResultsViewModel(
            IMvxNavigationService navigationService,
            IStatisticsService statisticsService,
            ITestService testService,
            IWorkContext workContext)
        {
            _navigationService = navigationService;
            _statisticsService = statisticsService;
            _testService = testService;
            _workContext = workContext;
        }

        public UserResultsParam Param
        {
            get => _param;
            set
            {
                if (Equals(_param, value))
                    return;
                _param = value;
                RaisePropertyChanged(() => Param);
            }
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so Param is already set when the selection
        /// setters write ClassId and LessonId into it.
        /// </summary>
        public override void Prepare(UserResultsParam param)
        {
            Param = param;
        }

        public override async Task Initialize()
        {
            Classes = await _statisticsService.GetClassSelectList();
            Lessons = await _statisticsService.GetLessonSelectList();

            SelectedClass = Classes.FirstOrDefault();
            SelectedLesson = Lessons.FirstOrDefault();

            // Set after both selections and before the fetch, so Initialize makes exactly one
            // fetch, using the first class and lesson.
            _initCompleted = true;
            await FetchUserResults();
        }

        #region Properties

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                    return;
                SetProperty(ref _isRefreshing, value);
            }
        }

        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value)
                    return;
                SetProperty(ref _isNotFound, value);
            }
        }

        public List<UserTestResultModel> UserTestResults
        {
            get => _userTestResults;
            set
            {
                if (Equals(_userTestResults, value))
                    return;
                SetProperty(ref _userTestResults, value);
                // A null or empty list counts as not found, so an empty list gives IsNotFound
                // true, and clearing IsRefreshing ends the refresh that FetchUserResults began.
                IsNotFound = value == null || !value.Any();
                IsRefreshing = false;
            }
        }

        public UserTestResultModel UserTestResult
        {
            get => _userTestResult;
            set
            {
                if (Equals(_userTestResult, value))
                    return;
                _userTestResult = value;
                RaisePropertyChanged(() => UserTestResult);
                // The property works as a one-shot selection. A non-null value runs the command
                // and is then reset to null. The reset re-enters this setter, raises a change with
                // null and stops at this check, so the same item can be picked again.
                if (_userTestResult == null)
                    return;
                UserTestResultSelectedCommand.Execute(_userTestResult);
                UserTestResult = null;
            }
        }

        public ObservableCollection<SelectListItem> Classes
        {
            get => _classes;
            set
            {
                if (Equals(_classes, value))
                    return;
                SetProperty(ref _classes, value);
            }
        }

        public SelectListItem SelectedClass
        {
            get => _selectedClass;
            set
            {
                if (Equals(_selectedClass, value))
                    return;
                SetProperty(ref _selectedClass, value);

                // The fetch reads its filters from Param, so the new class applies to the next
                // request.
                Param.ClassId = _selectedClass.IntValue;

                // Each change after initialization refetches; the call is started without being
                // awaited.
                if (_initCompleted)
                    FetchUserResults();
            }
        }

        public ObservableCollection<SelectListItem> Lessons
        {
            get => _lessons;
            set
            {
                if (Equals(_lessons, value))
                    return;
                SetProperty(ref _lessons, value);
            }
        }

        public SelectListItem SelectedLesson
        {
            get => _selectedLesson;
            set
            {
                if (Equals(_selectedLesson, value))
                    return;
                SetProperty(ref _selectedLesson, value);

                Param.LessonId = _selectedLesson.IntValue;

                if (_initCompleted)
                    FetchUserResults();
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Loads the test by TestId, then the detailed result by Id, one after the other. It passes
        /// the pair as a Tuple, which is the navigation parameter type of TestResultViewModel.
        /// </summary>
        public ICommand UserTestResultSelectedCommand => new Command<UserTestResultModel>(async model =>
        {
            var test = await _testService.GetTestAsync(model.TestId);
            var userTestResult = await _testService.GetTestResultAsync(model.Id);

            Tuple<TestModel, UserTestResultModel> testResult = new Tuple<TestModel, UserTestResultModel>(test, userTestResult);
            await _navigationService.Navigate<TestResultViewModel, Tuple<TestModel, UserTestResultModel>>(testResult);
        });

        /// <summary>
        /// Lets the view refetch with the filters currently held in Param.
        /// </summary>
        public ICommand FetchUserResultsCommand => new Command(async () =>
        {
            await FetchUserResults();
        });

        private async Task FetchUserResults()
        {
            // Set before the request; it is cleared in the UserTestResults setter, which every
            // path below reaches.
            IsRefreshing = true;

            try
            {
                await _statisticsService.GetUserTestResultList(Param.UserId, Param.ClassId, Param.LessonId).ContinueWith(res =>
                {
                    // A null result is turned into an empty list, so the view shows its not-found
                    // state rather than keeping older results.
                    if (!res.IsCompleted || res.Result == null)
                    {
                        UserTestResults = new List<UserTestResultModel>();
                        return;
                    }
                    UserTestResults = res.Result;
                });
            }
            catch (Exception)
            {
                // A failed request also yields an empty list, which clears IsRefreshing and sets
                // IsNotFound through the setter.
                UserTestResults = new List<UserTestResultModel>();
            }
        }

        #endregion Commands
    }
}
