/*
 * Lists exam categories, each with its trial exams grouped beneath it, and lets the user filter
 * them by name, refresh them or open one. FetchExams loads the categories from the trying-exam
 * service into AllExamList and publishes them unfiltered through GroupedExams. Search rebuilds
 * GroupedExams from that cached list whenever FilterString changes. IsRefreshing is set true
 * before each rebuild and cleared by the GroupedExams setter. A messaging-center subscription made
 * in the constructor triggers a reload when a result is reported as added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Services;
using MvvmCross.Navigation;
using MvvmHelpers;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Exam
{
    public class ExamListViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ITryingExamService _tryingExamService;

        public ExamListViewModel(IMvxNavigationService navigationService, ITryingExamService tryingExamService)
        {
            _navigationService = navigationService;
            _tryingExamService = tryingExamService;
            // Only messages sent with the "itemadded" key reach OnLocationMessage; the
            // subscription is tied to this instance as subscriber.
            MessagingCenter.Subscribe<NewItemAddedMessage>(this, "itemadded", OnLocationMessage);
        }
        bool _isRefreshing;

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
        /// <summary>
        /// async void, so any failure in the reload is caught and written to the console here
        /// rather than surfacing to the sender.
        /// </summary>
        async void OnLocationMessage(NewItemAddedMessage message)
        {
            try
            {
                if (message.IsResultAdded)
                {
                    await FetchExams();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Each read of the property builds a new Command; exceptions from loading the exam are
        /// logged instead of propagated.
        /// </summary>
        public ICommand TryingExamSelectedCommand => new 
            Command<TryingExamModel>(async exam => { try { await TryingExamSelected(exam); } catch (Exception ex) { Console.WriteLine(ex); } });

        public ICommand TryingExamCategorySelectedCommand => 
            new Command<TryingExamCategoryModel>(async tryingExamModel => { await TryingExamCategorySelected(tryingExamModel); });
        string _filterString;

        public string FilterString
        {
            get => _filterString;
            set
            {
                if (string.Equals(_filterString, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetProperty(ref _filterString, value);
                Search();
            }
        }
        bool _isNotFound;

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
        /// <summary>
        /// Holds the last successful fetch so Search can filter locally without calling the service
        /// again.
        /// </summary>
        private List<TryingExamCategoryModel> _allExamList;

        /// <summary>
        /// All exam list for search function
        /// </summary>
        private List<TryingExamCategoryModel> AllExamList
        {
            get => _allExamList;
            set
            {
                if (Equals(_allExamList, value))
                {
                    return;
                }
                _allExamList = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// The loading dialog stays open until both the fetch and the navigation have completed; a
        /// null result leaves the user on this page with no message.
        /// </summary>
        private async Task TryingExamSelected(TryingExamModel selectedExam)
        {
            using (UserDialogs.Instance.Loading("Deneme yükleniyor"))
            {
                var res = await _tryingExamService.GetTryingExam(selectedExam.TryingExamId);
                if (res != null)
                {
                    await _navigationService.Navigate<ExamDetailViewModel, TryingExamModel>(res);
                }
            }
        }
        /// <summary>
        /// Shows only an alert inside the loading dialog; no navigation happens here.
        /// </summary>
        private static async Task TryingExamCategorySelected(TryingExamCategoryModel selectedTryingExamCategory)
        {
            using (UserDialogs.Instance.Loading("Deneme yükleniyor"))
            {
                await UserDialogs.Instance.AlertAsync("tüm denemelere gidecek");
            }
        }
        ObservableCollection<Grouping<TryingExamCategoryModel, TryingExamModel>> _groupedExams;

        // NOTE - this is grouped only by the exam category
        public ObservableCollection<Grouping<TryingExamCategoryModel, TryingExamModel>> GroupedExams
        {
            get => _groupedExams;
            set
            {
                if (Equals(_groupedExams, value))
                    return;

                // IsNotFound depends on the number of groups, not on matched exams, so a filter
                // that matches nothing still leaves empty category groups and IsNotFound false.
                SetProperty(ref _groupedExams, value);
                IsNotFound = value == null || !value.Any();
                // Clearing IsRefreshing here ends the refresh started by Search or FetchExams once
                // new groups are published.
                IsRefreshing = false;
            }
        }
        private void Search()
        {
            IsRefreshing = true;
            // detect when filter string is empty
            var filterTexts = string.IsNullOrEmpty(FilterString) 
                ? null 
                : FilterString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (AllExamList != null && AllExamList.Any())
            {
                // Groups are keyed on the category object itself, and each group's exams come from
                // that key's Exams, filtered so every term occurs case-insensitively in the exam
                // name. For example, the terms "math" and "2" keep "Math Trial 2" but drop "Math
                // Trial 3".
                GroupedExams = new ObservableCollection<Grouping<TryingExamCategoryModel, TryingExamModel>>(
                    from examCat in AllExamList
                    group examCat by examCat
                    into examGroup
                    select new Grouping<TryingExamCategoryModel, TryingExamModel>(examGroup.Key, from c in examGroup.Key.Exams
                        where filterTexts == null || filterTexts.All(f =>
                                  CultureInfo.CurrentCulture.CompareInfo.IndexOf(c.TryingExamName, f,
                                      CompareOptions.IgnoreCase) >= 0)
                        select c));
            }
            else
            {
                GroupedExams = new ObservableCollection<Grouping<TryingExamCategoryModel, TryingExamModel>>();
            }
        }
        #region Data access

        /// <summary>
        /// Re-runs the full fetch from the service, not the local Search over AllExamList.
        /// </summary>
        public ICommand FetchBooksCommand => new Command(async () =>
        {
            await FetchExams();
        });

        private async Task FetchExams()
        {
            IsRefreshing = true;
            try
            {
                // The continuation receives the finished task and builds GroupedExams from its
                // result.
                await _tryingExamService.GetTryingExamCategoriesAsync(null).ContinueWith(res =>
                {
                    if (res.IsCompleted && res.Result != null && res.Result.Items.Any())
                    {
                        // AllExamList is replaced only when items come back; an empty or null
                        // result clears GroupedExams but keeps the previous cache for Search.
                        AllExamList = res.Result.Items.ToList();
                        // The initial grouping applies no filter, even if FilterString already
                        // holds text.
                        GroupedExams = new ObservableCollection<Grouping<TryingExamCategoryModel, TryingExamModel>>(
                            from examCat in AllExamList
                            group examCat by examCat into examGroup
                            select new Grouping<TryingExamCategoryModel, TryingExamModel>(examGroup.Key, examGroup.Key.Exams));
                    }
                    else
                    {
                        GroupedExams = new ObservableCollection<Grouping<TryingExamCategoryModel, TryingExamModel>>();
                    }
                });
            }
            catch (Exception)
            {
                GroupedExams = new ObservableCollection<Grouping<TryingExamCategoryModel, TryingExamModel>>();
            }
        }
        #endregion Data access
    }
}
