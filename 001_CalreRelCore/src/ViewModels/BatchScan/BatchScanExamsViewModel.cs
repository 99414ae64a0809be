/*
 * Loads all exams from the batch-scan service, keeps the raw list, and publishes it as groups
 * keyed by ClassName, ordered by DisplayOrder, for binding through GroupedExams. Setting
 * FilterString reruns Search, which rebuilds the groups from the stored list without fetching
 * again. Assigning GroupedExams also updates IsNotFound and clears IsRefreshing, so each load or
 * search path ends its spinner by assigning a collection. Tapping an exam opens an action sheet
 * whose two choices navigate to the classroom scan screen or the results screen for that exam.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.BatchScan.Params;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Forms;
using MvvmHelpers;

namespace CalreRel.Core.ViewModels.BatchScan
{
    public class BatchScanExamsViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IBatchScanService _batchScanService;
        private bool _isRefreshing;
        private string _filterString;
        private bool _isNotFound;
        private List<OnlineExamModel> _allExamList;
        private ObservableCollection<Grouping<string, OnlineExamModel>> _groupedExams;

        public BatchScanExamsViewModel(
            IMvxNavigationService navigationService,
            IBatchScanService batchScanService
            ){
            _navigationService = navigationService;
            _batchScanService = batchScanService;
        }

        #region "Properties"

        public bool IsRefreshing{
            get => _isRefreshing;
            set
            {
                if (_isRefreshing != value)
                {
                    SetProperty(ref _isRefreshing, value);
                }
            }
        }

        public override async Task Initialize()
        {
            await FetchExams();
        }

        /// <summary>
        /// A new Command is built on every read of this property, and each one forwards the tapped
        /// exam to ExamSelected.
        /// </summary>
        public ICommand ExamSelectedCommand{ get => new Command<OnlineExamModel>(async exam => await ExamSelected(exam)); }

        public string FilterString{
            get => _filterString;
            set
            {
                if (!string.Equals(_filterString, value, StringComparison.Ordinal))
                {
                    SetProperty(ref _filterString, value);
                    Search();
                }
            }
        }

        public bool IsNotFound{
            get => _isNotFound;
            set
            {
                if (_isNotFound != value)
                {
                    SetProperty(ref _isNotFound, value);
                }
            }
        }

        #endregion


        #region "Commands"

        private List<OnlineExamModel> AllExamList
        {
            get => _allExamList;
            set
            {
                // The comparison is by reference, so any newly fetched list replaces the stored
                // one.
                if (!Equals(_allExamList, value))
                {
                    _allExamList = value;
                    RaisePropertyChanged(nameof(AllExamList));
                }
            }
        }

        private async Task ExamSelected(OnlineExamModel selectedExam)
        {
            var config = new ActionSheetConfig()
                  .SetTitle("Yapılacak İşlemi Seçiniz")
                  .Add("Optik Form Okut", async () =>
                  {
                      // The classroom screen receives only the exam Id, while the results screen
                      // below also gets the exam Name.
                      await _navigationService.Navigate<BatchScanClassRoomsViewModel, BatchScanClassRoomsParam>(new BatchScanClassRoomsParam { ExamId = selectedExam.Id });

                  })
                  .Add("Sonuçları Görüntüle", async () =>
                  {
                      await _navigationService.Navigate<BatchScanResultsViewModel, BatchScanResultsParam>(new BatchScanResultsParam { ExamId = selectedExam.Id, ExamName = selectedExam.Name });

                  })
                  .SetCancel("İptal");

            // The sheet is shown without awaiting a choice, so ExamSelected finishes as soon as
            // the sheet appears.
            UserDialogs.Instance.ActionSheet(config);
        }

        public ObservableCollection<Grouping<string, OnlineExamModel>> GroupedExams
        {
            get => _groupedExams;
            set
            {
                if (!Equals(_groupedExams, value))
                {
                    SetProperty(ref _groupedExams, value);
                    // This counts groups, not exams, so a filter that hides every exam still
                    // leaves empty class groups and keeps IsNotFound false.
                    IsNotFound = value == null || !value.Any();
                    // Each caller assigns a new collection, which always differs by reference, so
                    // this line clears the refresh flag set by Search or FetchExams.
                    IsRefreshing = false;
                }
            }
        }


        private void Search()
        {
            IsRefreshing = true;

            // The filter is split on spaces and empty pieces are dropped, so "  alg  final"
            // becomes ["alg", "final"], and a null or empty filter means no filtering.
            string[] filterTexts = string.IsNullOrEmpty(FilterString) ? null : FilterString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (AllExamList != null && AllExamList.Any())
            {
                var examList = AllExamList.OrderBy(exam => exam.DisplayOrder).GroupBy(exam => exam.ClassName).Select(examGroup =>
                {
                    var key = examGroup.Key;
                    // An exam stays only if its Name contains every term, ignoring case under the
                    // current culture. For example, "Algebra Final" matches "alg final" but not
                    // "alg midterm".
                    var filterList = filterTexts == null ? examGroup : examGroup.Where(c => filterTexts.All(f => CultureInfo.CurrentCulture.CompareInfo.IndexOf(c.Name, f, CompareOptions.IgnoreCase) >= 0));

                    return new Grouping<string, OnlineExamModel>(key, filterList);
                });
                GroupedExams = new ObservableCollection<Grouping<string, OnlineExamModel>>(examList);
            }
            else
            {
                // With no stored exams the result is an empty collection, which sets IsNotFound to
                // true.
                GroupedExams = new ObservableCollection<Grouping<string, OnlineExamModel>>();
            }

        }

        public ICommand FetchExamsCommand{ get => new Command(async () => await FetchExams()); }

        private async Task FetchExams()
        {
            IsRefreshing = true;
            try
            {
                
                // IsCompleted is also true for a faulted task. Reading Result then throws inside
                // the continuation, the await passes that exception on, and the catch below shows
                // an empty list.
                await _batchScanService.GetAllExams().ContinueWith(res =>
                {
                    if (res.IsCompleted && res.Result != null)
                    {
                        // The unfiltered list is kept so that Search can regroup it. The groups
                        // built here ignore any FilterString already entered.
                        AllExamList = res.Result;
                        var examList = AllExamList.OrderBy(exam => exam.DisplayOrder).GroupBy(exam => exam.ClassName).Select(classGroup => new Grouping<string, OnlineExamModel>(classGroup.Key, classGroup));
                        GroupedExams = new ObservableCollection<Grouping<string, OnlineExamModel>>(examList);
                    }
                    else
                    {
                        GroupedExams = new ObservableCollection<Grouping<string, OnlineExamModel>>();
                    }
                });
            }
            catch (Exception)
            {
                GroupedExams = new ObservableCollection<Grouping<string, OnlineExamModel>>();
                return;
            }
        }
        #endregion
    }
}
