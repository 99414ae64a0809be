/*
 * Loads online exams from the exam service and shows them as groups keyed by ClassName, each
 * ordered by DisplayOrder. FilterString triggers Search, which rebuilds the groups from the cached
 * AllExamList and keeps only exams whose Name contains every typed term. Every assignment of
 * GroupedExams updates IsNotFound and turns IsRefreshing off, so the fetch and search paths end
 * the refresh state by setting it. Selecting an exam navigates to ExamPreviewViewModel, passing
 * the exam's Guid and a null int.
 */
using Acr.UserDialogs;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmHelpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.OnlineExam
{
    public partial class ExamsViewModel : BaseViewModel
    {
        /// <summary>
        /// The unfiltered list from the last successful fetch, which Search regroups on every
        /// filter change.
        /// </summary>
        private List<OnlineExamModel> _allExamList;
        private string _filterString;
        private ObservableCollection<Grouping<string,OnlineExamModel>> _groupedExams;
        private bool _isNotFound;
        private bool _isRefreshing;
        private IExamService _tryingExamService;


        public ExamsViewModel(IMvxNavigationService navigationService,
            IExamService tryingExamService)
        {
            _navigationService = navigationService;
            _tryingExamService = tryingExamService;
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                {
                    return;
                }

                SetProperty(ref _isRefreshing, value);
            }
        }

        public override async Task Initialize()
        {
            await FetchExams();
        }

        public ICommand TryingExamSelectedCommand => new Command<OnlineExamModel>(async (exam) => { await TryingExamSelected(exam); });

        public string FilterString
        {
            get => _filterString;
            set
            {
                if (string.Equals(_filterString, value))
                {
                    return;
                }

                SetProperty(ref _filterString, value);
                // The new value is stored before Search runs because Search reads FilterString.
                Search();
            }
        }

        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value)
                {
                    return;
                }

                SetProperty(ref _isNotFound, value);
            }
        }

        private List<OnlineExamModel> AllExamList
        {
            get => _allExamList;
            set
            {
                if (_allExamList == value)
                {
                    return;
                }
                _allExamList = value;
                RaisePropertyChanged(() => AllExamList);
            }
        }

        private async Task TryingExamSelected(OnlineExamModel selectedExam)
        {
            // The loading dialog is disposed, and so closes, once the navigation task finishes.
            using (UserDialogs.Instance.Loading("Yükleniyor"))
            {
                await _navigationService.Navigate<ExamPreviewViewModel, Tuple<Guid, int?>>(new Tuple<Guid, int?>(selectedExam.Guid, null));
            }
        }

        public ObservableCollection<MvvmHelpers.Grouping<string, OnlineExamModel>> GroupedExams
        {
            get => _groupedExams;
            set
            {
                if (Equals(_groupedExams, value))
                {
                    return;
                }

                SetProperty(ref _groupedExams, value);
                // Null or an empty collection counts as not found. Search keeps a group even when
                // its filtered list is empty, so while AllExamList has items IsNotFound stays
                // false under any filter.
                IsNotFound = value == null || !value.Any();
                // Each path that assigns a new collection also ends the refresh indicator that
                // FetchExams or Search turned on.
                IsRefreshing = false;
            }
        }

        private void Search()
        {
            IsRefreshing = true;

            // The filter is split on spaces with empty entries dropped, so "math  final" becomes
            // ["math", "final"]. A null or empty filter gives null, which keeps every exam.
            string[] filterTexts = string.IsNullOrEmpty(FilterString) ? null : FilterString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (AllExamList != null && AllExamList.Any())
            {
                // Sorting before GroupBy keeps each group's exams in DisplayOrder. Groups appear
                // in order of their first member, which is the group's lowest DisplayOrder.
                IEnumerable<MvvmHelpers.Grouping<string, OnlineExamModel>> tmp = AllExamList.OrderBy(exam => exam.DisplayOrder).GroupBy(exam => exam.ClassName)
                   .Select(examGroup =>
                   {
                       string className = examGroup.Key;
                       IEnumerable<OnlineExamModel> examList = examGroup;
                       IEnumerable<OnlineExamModel> examFilteredList = filterTexts == null
                           ? examList
                           : examList.Where(c => filterTexts.All(f => System.Globalization.CultureInfo.CurrentCulture.CompareInfo.IndexOf(c.Name, f, System.Globalization.CompareOptions.IgnoreCase) >= 0));
                       return new MvvmHelpers.Grouping<string, OnlineExamModel>(className, examFilteredList);
                   });
                GroupedExams = new ObservableCollection<MvvmHelpers.Grouping<string, OnlineExamModel>>(tmp);
                return;
            }
            // With no cached exams, an empty collection sets IsNotFound and clears IsRefreshing.
            GroupedExams = new ObservableCollection<MvvmHelpers.Grouping<string, OnlineExamModel>>();
        }
        public ICommand FetchExamsCommand => new Command(async () => { await FetchExams(); });

        private async Task FetchExams()
        {
            IsRefreshing = true;
            try
            {
                // If the service task faulted, reading res.Result inside the continuation throws.
                // That fault is rethrown by the await and handled by the catch below.
                await _tryingExamService.GetOnlineExamsAsync().ContinueWith((res) =>
                {
                    if (!res.IsCompleted || res.Result == null)
                    {
                        GroupedExams = new ObservableCollection<MvvmHelpers.Grouping<string, OnlineExamModel>>();
                        return;
                    }
                    AllExamList = res.Result;

                    // This uses the same ordering and grouping as Search with no filter, but it
                    // ignores any FilterString already typed.
                    IEnumerable<MvvmHelpers.Grouping<string, OnlineExamModel>> sortedUnits =
                        AllExamList.OrderBy(exam => exam.DisplayOrder).GroupBy(exam => exam.ClassName)
                        .Select((classGroup) => new MvvmHelpers.Grouping<string, OnlineExamModel>(classGroup.Key, classGroup));

                    GroupedExams = new ObservableCollection<MvvmHelpers.Grouping<string, OnlineExamModel>>(sortedUnits);
                });
            }
            catch (Exception)
            {
                // Any failure leaves an empty list, which shows not-found and stops refreshing.
                GroupedExams = new ObservableCollection<MvvmHelpers.Grouping<string, OnlineExamModel>>();
            }
        }
    }
}
