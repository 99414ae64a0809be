/*
 * Shows the exam results of one batch-scanned exam and lets the user refresh them, filter them by
 * student name or score type, and open one of them. Prepare stores the navigation parameter and
 * builds a Filter for its ExamId. Initialize then runs FetchExamResults, which queries the batch
 * scan service with that Filter and puts the response into Result, ExamResults and, on the first
 * non-null response, ScoreTypes. Setting FilterString or SelectedScoreType changes the shared
 * Filter and fetches again. Selecting a result subscribes to a deletion message before navigating,
 * so a successful delete reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.BatchScan;
using CalreRel.Core.Models.BatchScan.Params;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.BatchScan
{
    public class BatchScanResultsViewModel : BaseViewModel<BatchScanResultsParam>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IBatchScanService _batchScanService;
        private BatchScanResultsParam _param;
        private bool _isRefreshing;
        private bool _isNotFound;
        private BatchScanExamResultModel _result;
        private List<ExamResult> _examResults;
        private ExamResultFilterParam _filter;
        private ObservableCollection<SelectListItem> _scoreTypes;
        private string _filterString;
        private SelectListItem _selectedScoreType;
        private bool _hasDifferentScoreTypes;

        public BatchScanResultsViewModel(IMvxNavigationService navigationService, IBatchScanService batchScanService)
        {
            _navigationService = navigationService;
            _batchScanService = batchScanService;
        }

        public BatchScanResultsParam Param 
        {
            get => _param;
            set 
            {
                if (Equals(_param, value)) 
                {
                    return;
                }
            
                _param = value;
                RaisePropertyChanged(() => Param);
            }
        }

        /// <summary>
        /// Must run before Initialize, because FetchExamResults reads Filter and its TryingExamId.
        /// A null param throws here when Param.ExamId is read.
        /// </summary>
        public override void Prepare(BatchScanResultsParam param)
        {
            Param = param;
            Filter = new ExamResultFilterParam
            {
                TryingExamId = Param.ExamId
            };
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
            await FetchExamResults();
        }
        
        public ICommand ResultSelectedCommand
        {
            get
            {
                // The getter builds a new Command on every read, and each one awaits
                // ResultSelected for the ExamResult passed to it.
                return new Command<ExamResult>(async result =>
                {
                    await ResultSelected(result);
                });
            }
        }
        
        public bool IsNotFound
        {
            get => _isNotFound;
            set 
            {
                if (_isNotFound == value) {
                    return;
                }

                SetProperty(ref _isNotFound, value);
            }
        }

        public BatchScanExamResultModel Result
        {
            get => _result;
            set
            {
                if (Equals(_result, value))
                {
                    return;
                }

                SetProperty(ref _result, value);
            }
        }
        
        private async Task ResultSelected(ExamResult selectedResult)
        {
            // Registered before navigating so that an "ExamResultDeleted" message sent from the
            // result page is caught. The list is fetched again only when IsSuccess is true, but
            // the handler unsubscribes after the first message either way, so each selection
            // starts with a fresh subscription.
            MessagingCenter.Subscribe<BoolMessage>(this, "ExamResultDeleted", async sender =>
            {
                if (sender.IsSuccess)
                {
                    await FetchExamResults();
                }
                
                MessagingCenter.Unsubscribe<BoolMessage>(this, "ExamResultDeleted");
            });
            
            // ExamId comes from Param. The student id and name come from the tapped result.
            await _navigationService.Navigate<BatchScanExamResultViewModel, BatchScanExamResultParam>(new BatchScanExamResultParam
            {
                ExamResultId = selectedResult.Id,
                ExamId = Param.ExamId,
                StudentId = selectedResult.UserId,
                StudentName = selectedResult.UserName
            });
        }
        
        public List<ExamResult> ExamResults
        {
            get => _examResults;
            set
            {
                if (Equals(_examResults, value))
                {
                    return;
                }

                SetProperty(ref _examResults, value);
                // IsNotFound is true for both null and empty lists. This setter is the only place
                // that clears IsRefreshing, so every fetch path ends by assigning ExamResults.
                // Assigning the same list reference returns early and leaves IsRefreshing as it
                // was.
                IsNotFound = value == null || !value.Any();
                IsRefreshing = false;
            }
        }
        public ICommand FetchExamResultsCommand
        {
            get
            {
                return new Command(async () => await FetchExamResults());
            }
        }
        private async Task FetchExamResults()
        {
            // Set here and cleared later through the ExamResults setter.
            IsRefreshing = true;
            
            try
            {
                await _batchScanService.GetAllExamResults(Filter)
                    .ContinueWith(res =>
                    {
                        // IsCompleted is also true for faulted and canceled tasks. In those cases
                        // reading res.Result throws inside the continuation, that exception comes
                        // back through the await, and the catch below sets an empty list.
                        if (!res.IsCompleted || res.Result == null)
                        {
                            ExamResults = new List<ExamResult>();
                            return;
                        }

                        Result = res.Result;
                        ExamResults = Result.Results;
                        // Filled only once, so later filtered fetches never replace the list of
                        // score type options.
                        if (ScoreTypes == null)
                        {
                            ScoreTypes = new ObservableCollection<SelectListItem>(res.Result.ScoreTypes);
                            // Needs more than two entries: with exactly two it stays false, and
                            // with three it becomes true.
                            HasDifferentScoreTypes = ScoreTypes.Count > 2;
                        }
                    });
            }
            catch (Exception)
            {
                ExamResults = new List<ExamResult>();
            }
        }
        
        /// <summary>
        /// Replaced as a whole only in Prepare. FilterString and SelectedScoreType change its
        /// members in place, which raises no change notification for Filter.
        /// </summary>
        public ExamResultFilterParam Filter
        {
            get => _filter;
            set
            {
                if (Equals(_filter, value))
                {
                    return;
                }

                _filter = value;
                RaisePropertyChanged(() => Filter);
            }
        }       
        
        public ObservableCollection<SelectListItem> ScoreTypes 
        {
            get => _scoreTypes;
            set
            {
                if (Equals(_scoreTypes, value))
                {
                    return;
                }

                SetProperty(ref _scoreTypes, value);
            }
        }
        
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
                // The user name filter is copied into the shared Filter before the fetch. The
                // fetch is not awaited, so the setter returns before results arrive.
                Filter.UserName = FilterString;
                FetchExamResults();
            }
        }
        
        public SelectListItem SelectedScoreType
        {
            get => _selectedScoreType;
            set
            {
                if (Equals(_selectedScoreType, value))
                {
                    return;
                }

                SetProperty(ref _selectedScoreType, value);
                // IntValue 0 clears the score type filter by setting ScoreTypeId to null, while
                // any other value, for example 3, sets ScoreTypeId to 3. A null selection throws
                // when IntValue is read.
                if (value.IntValue != 0)
                {
                    Filter.ScoreTypeId = value.IntValue;
                }
                else
                {
                    Filter.ScoreTypeId = null;
                }
                
                // Started without await, like the fetch in FilterString, so the setter returns at
                // once.
                FetchExamResults();
            }
        }
        
        public bool HasDifferentScoreTypes 
        {
            get => _hasDifferentScoreTypes;
            set {
                if (_hasDifferentScoreTypes == value) {
                    return;
                }

                SetProperty(ref _hasDifferentScoreTypes, value);
            }
        }
    }
}
