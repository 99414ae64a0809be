/*
 * Lets the user pick one exam from a list grouped by category and returns it as the navigation
 * result. On initialization the exam list is fetched from the statistics service into AllExams and
 * then grouped into GroupedExams, which the view binds to. Each change to FilterString filters
 * AllExams by title and regroups the result. Each regrouping updates IsNotFound and clears
 * IsRefreshing. Setting SelectedExam closes the view model with that exam, while CloseCommand
 * closes it with null.
 */
using CalreRel.Core.Models.ExamReport;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmHelpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using MvvmCross.Commands;
using System.Windows.Input;

namespace CalreRel.Core.ViewModels.ExamReports
{
    /// <summary>
    /// Takes an int navigation parameter and returns the chosen SelectExamModel, or null when
    /// closed without a choice.
    /// </summary>
    public class ExamPickerViewModel : BaseViewModel<int, SelectExamModel>
    {
        #region Fields

        private readonly IMvxNavigationService _navigationService;
        private readonly IStatisticsService _statisticsService;
        private SelectExamModel _selectedExam;
        /// <summary>
        /// Full list as last fetched; filtering always starts from here, while GroupedExams holds
        /// only the current filtered view.
        /// </summary>
        private List<SelectExamModel> _allExams;
        private bool _isRefreshing;
        private bool _isNotFound;
        private string _filterString;
        private ObservableCollection<Grouping<string, SelectExamModel>> _groupedExams = new ObservableCollection<Grouping<string, SelectExamModel>>();

        #endregion

        #region Constructor

        public ExamPickerViewModel(IMvxNavigationService navigationService, IStatisticsService statisticsService)
        {
            _navigationService = navigationService;
            _statisticsService = statisticsService;
        }

        #endregion

        #region Lifecycle

        public override void Prepare(int param)
        {

        }

        public override async Task Initialize()
        {
            await FetchExams();
        }

        #endregion

        #region Properties

        public SelectExamModel SelectedExam
        {
            get => _selectedExam;
            set
            {
                if (Equals(_selectedExam, value)) return;

                _selectedExam = value;
                RaisePropertyChanged(() => SelectedExam);

                if(_selectedExam == null) return;
                // SelectExamCommand ignores this argument and reads SelectedExam instead, so the
                // field must still hold the exam at this point. The command's lambda reads it
                // before its first await, which is why the reset below does not reach the close
                // call.
                SelectExamCommand.Execute(_selectedExam);


                // Clearing the selection lets the same exam be chosen again. This re-enters the
                // setter, which raises the change and stops at the null check.
                SelectedExam = null;
            }
        }

        public List<SelectExamModel> AllExams
        {
            set
            {
                if (Equals(_allExams, value)) return;

                _allExams = value;

                RaisePropertyChanged(() => AllExams);
            }
            get => _allExams;
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value) return;
                SetProperty(ref _isRefreshing, value);
            }
        }

        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value) return;
                SetProperty(ref _isNotFound, value);
            }
        }

        public string FilterString
        {
            get => _filterString;
            set
            {
                // The comparison is ordinal and case-sensitive, so changing only the letter case
                // still triggers a new search.
                if (string.Equals(_filterString, value, StringComparison.Ordinal)) return;

                SetProperty(ref _filterString, value);

                Search();
            }
        }

        #endregion

        #region Commands

        public ICommand FetchExamsCommand => new Command(async () => await FetchExams());

        public ICommand SelectExamCommand => new Command(async () =>
            await _navigationService.Close(this, SelectedExam));

        #endregion

        #region Navigation

        public ICommand CloseCommand => new Command(async () => await _navigationService.Close(this, null));

        #endregion

        #region Methods

        public ObservableCollection<Grouping<string, SelectExamModel>> GroupedExams
        {
            get => _groupedExams;
            set
            {
                if (Equals(_groupedExams, value)) return;

                SetProperty(ref _groupedExams, value);

                // Each call to Group ends in this setter with a new collection, so IsNotFound and
                // IsRefreshing follow the latest result, including the empty collections set on
                // failure.
                IsNotFound = value == null || !value.Any();
                IsRefreshing = false;
            }
        }

        private async Task FetchExams()
        {
            try
            {
                // If the service task faults, reading Result throws inside the continuation.
                // Awaiting the continuation then rethrows into the catch below, which shows an
                // empty list.
                await _statisticsService.GetExamSelectList().ContinueWith(res =>
                {
                    if (!res.IsCompleted || res.Result == null)
                    {
                        GroupedExams = new ObservableCollection<Grouping<string, SelectExamModel>>();
                        return;
                    }

                    AllExams = res.Result;

                    Group(AllExams);
                });
            }
            catch (Exception)
            {
                GroupedExams = new ObservableCollection<Grouping<string, SelectExamModel>>();
            }

        }

        private void Group(List<SelectExamModel> exams)
        {
            if (exams == null)
            {
                GroupedExams = new ObservableCollection<Grouping<string, SelectExamModel>>();
                return;
            }

            // Groups keyed by CategoryName appear in the order each category first occurs, and
            // exams keep their original order inside each group.
            var sorted = from class_ in exams
                         group class_ by class_.CategoryName into classGroup
                         select new Grouping<string, SelectExamModel>(classGroup.Key, classGroup);
            GroupedExams = new ObservableCollection<Grouping<string, SelectExamModel>>(sorted);
        }

        private void Search()
        {
            // Set before filtering so the view can show activity; the GroupedExams setter clears
            // it once Group finishes.
            IsRefreshing = true;
            // Empty entries are removed when splitting on spaces, so a filter made only of spaces
            // yields no terms and shows everything.
            var filterTexts = string.IsNullOrEmpty(FilterString) ? null : FilterString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (AllExams != null && AllExams.Any() && filterTexts != null &&  filterTexts.Any())
            {
                var result = AllExams
                    .Where(c => filterTexts.All(f =>  CultureInfo.CurrentCulture.CompareInfo.IndexOf(c.Title, f, CompareOptions.IgnoreCase) >= 0))
                    .ToList();
                Group(result);
                return;
            }
            // When there are no terms or no exams, the full list is regrouped unfiltered, so
            // clearing the filter brings back every category.
            Group(AllExams);
        }
        #endregion
    }
}
