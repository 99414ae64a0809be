/*
 * Shows an exam's score ranking, split into one section per score type. Prepare copies the
 * navigation parameter into bindable properties, and Initialize then builds GroupedScores from
 * UserScores, so Prepare must run first. Each group's key is that group's first score entry, which
 * the view can use for the section header. If grouping throws, the error is logged and
 * GroupedScores stays unset.
 */
using CalreRel.Core.Models.ExamReport;
using CalreRel.Core.Models.ExamReport.Params;
using MvvmCross.Navigation;
using MvvmHelpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.ExamReports
{
    public class ReportResultRankViewModel : BaseViewModel<ReportResultRankParam>
    {
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Sections follow the order in which each score type first appears. For example, scores
        /// typed A, B, A give two groups: A with two entries keyed by the first A, then B with one
        /// entry.
        /// </summary>
        private ObservableCollection<Grouping<UserExamScoreModel, UserExamScoreModel>> _groupedScores;
        private List<UserExamScoreModel> _userScores;
        private bool _resultIsVisible;
        private string _examName;
        private string _orderVisibilityMessage;

        public ReportResultRankViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public ObservableCollection<Grouping<UserExamScoreModel, UserExamScoreModel>> GroupedScores
        {
            get => _groupedScores;
            set
            {
                // Skips the change notification when the same reference is assigned again.
                if (Equals(_groupedScores, value)) return;
                SetProperty(ref _groupedScores, value);
            }
        }

        public List<UserExamScoreModel> UserScores
        {
            get => _userScores;
            set
            {
                if (Equals(_userScores, value)) return;
                SetProperty(ref _userScores, value);
            }
        }

        public bool ResultIsVisible
        {
            get => _resultIsVisible;
            set
            {
                if (_resultIsVisible == value) return;
                SetProperty(ref _resultIsVisible, value);
            }
        }

        public string ExamName
        {
            get => _examName;
            set
            {
                if (string.Equals(_examName, value, StringComparison.Ordinal)) return;
                // Assigns the field and raises the notification directly instead of using
                // SetProperty; the ordinal check above already stops repeated notifications.
                _examName = value;

                RaisePropertyChanged(() => ExamName);
            }
        }

        public string OrderVisibilityMessage
        {
            get => _orderVisibilityMessage;
            set
            {
                if (string.Equals(_orderVisibilityMessage, value, StringComparison.Ordinal)) return;
                SetProperty(ref _orderVisibilityMessage, value);
            }
        }

        public override void Prepare(ReportResultRankParam param)
        {
            UserScores = param.UserExamScores;
            ExamName = param.ExamName;
            ResultIsVisible = param.ResultIsVisible;
            OrderVisibilityMessage = param.OrderVisibilityMessage;
        }

        public override async Task Initialize()
        {
            try
            {
                // GroupBy throws if UserScores is null, and the catch below handles it.
                // FirstOrDefault never yields null here, because GroupBy produces no empty groups.
                var grouped = UserScores.GroupBy(scoretype => scoretype.ScoreType).Select(scoreTypeGroup => new Grouping<UserExamScoreModel, UserExamScoreModel>(scoreTypeGroup.FirstOrDefault(), scoreTypeGroup));

                GroupedScores = new ObservableCollection<Grouping<UserExamScoreModel, UserExamScoreModel>>(grouped);
            }
            catch (Exception ex)
            {
                Logs.Log(ex);
            }
        }

        /// <summary>
        /// Each read of the property builds a new Command that closes this view model through the
        /// navigation service.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => await _navigationService.Close(this));

        private async void CloseCommandExecute()
        {
            await _navigationService.Close(this);
        }
    }
}
