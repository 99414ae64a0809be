/*
 * Shows one exam's per-question statistics grouped by test, and opens a question's solution on
 * request. Prepare copies the exam name, the grouped questions and the two access flags from its
 * parameter into bindable properties. ShowSolutionCommand checks those flags, fetches the solution
 * through the book service, and then either navigates to a video or image solution page or shows a
 * toast message.
 */
using Acr.UserDialogs;
using CalreRel.Core.Models.ExamReport;
using CalreRel.Core.Models.ExamReport.Params;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Navigation;
using MvvmHelpers;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.ExamReports
{
    public partial class ReportResultDetailViewModel : BaseViewModel<ReportResultDetailParam>
    {
        /// <summary>
        /// Only ShowSolutionCommand uses this, to fetch a question's solution by its id.
        /// </summary>
        private IBookService _bookService;
        private string _examName;
        /// <summary>
        /// Each group's key is a test result, and its items are that test's question statistics.
        /// </summary>
        private ObservableCollection<Grouping<UserExamTestResult,QuestionStatsModel>> _groupedQuestions;
        private bool _isExternalExam;
        private bool _isSolutionAccessible;


        public ReportResultDetailViewModel(IMvxNavigationService navigationService, IBookService bookService)
        {
            _navigationService = navigationService;
            _bookService = bookService;
        }

        public ObservableCollection<Grouping<UserExamTestResult, QuestionStatsModel>> GroupedQuestions
        {
            get => _groupedQuestions;
            set
            {
                if (Equals(_groupedQuestions, value))
                    return;

                SetProperty(ref _groupedQuestions, value);
            }
        }

        public bool IsSolutionAccessible
        {
            get => _isSolutionAccessible;
            set
            {
                if (_isSolutionAccessible == value)
                    return;

                _isSolutionAccessible = value;
                RaisePropertyChanged(() => IsSolutionAccessible);
            }
        }

        public bool IsExternalExam
        {
            get => _isExternalExam;
            set
            {
                if (_isExternalExam == value)
                    return;

                _isExternalExam = value;
                RaisePropertyChanged(() => IsExternalExam);
            }
        }

        /// <summary>
        /// Because the comparison is ordinal, a name that differs only in letter case still counts
        /// as a change.
        /// </summary>
        public string ExamName
        {
            get => _examName;
            set
            {
                if (string.Equals(_examName, value, StringComparison.Ordinal))
                    return;

                _examName = value;
                RaisePropertyChanged(() => ExamName);
            }
        }

        #region override-function

        /// <summary>
        /// Each setter raises its own change notification only when its value actually changes, in
        /// the order written here.
        /// </summary>
        public override void Prepare(ReportResultDetailParam param)
        {
            GroupedQuestions = param.GroupedQuestions;
            IsSolutionAccessible = param.IsSolutionAccessible;
            IsExternalExam = param.IsExternalExam;
            ExamName = param.ExamName;
        }

        #endregion override-function

        #region commands

        public ICommand CloseCommand => new Command(async () => { await _navigationService.Close(this); });

        /// <summary>
        /// The external-exam check comes first, so an external exam gets its toast even when
        /// IsSolutionAccessible is true. The solution is fetched only when neither check blocks it.
        /// </summary>
        public ICommand ShowSolutionCommand => new Command<QuestionStatsModel>(async userAnswer =>
        {
            if (!IsExternalExam)
            {
                if (IsSolutionAccessible)
                {
                    var soldata = await _bookService.GetQSolution(userAnswer.QuestionId);
                    // Video is tried before image, so a solution that is both video-approved and
                    // has an image solution opens the video page. With neither, a toast is shown
                    // and no navigation happens.
                    if (soldata.IsVideoApproved)
                        await _navigationService.Navigate<VideoSolutionViewModel, Tuple<int, SolutionModel>>(
                            new Tuple<int, SolutionModel>(0, soldata));
                    else if (soldata.HasImageSolution)
                        await _navigationService.Navigate<ImageSolutionViewModel, Tuple<int, SolutionModel>>(
                            new Tuple<int, SolutionModel>(0, soldata));
                    else
                        UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
                }
                else
                {
                    UserDialogs.Instance.Toast("Çözümlere erişim daha açılmamıştır.");
                }
            }
            else
            {
                UserDialogs.Instance.Toast("Bu sınav için çözüm bulunmamaktadır.");
            }
        });

        #endregion commands
    }
}
