/*
 * Lists the solutions for one test and routes each picked question to a video or image solution
 * screen. MvvmCross calls Prepare with the test first, then Initialize loads that test's solutions
 * from the book service into SolutionList, and the FetchQuestions command reloads them the same
 * way. Assigning SolutionList updates IsNotFound and clears IsRefreshing, so every load ends any
 * refresh state. QuestionSelectedCommand chooses between the two navigation commands, each of
 * which checks its own flag again before navigating.
 */
namespace CalreRel.Core.ViewModels.Solution
{
    using CalreRel.Core.Enums;
    using CalreRel.Core.Models.Solution;
    using CalreRel.Core.Services.Interfaces;
    using MvvmCross.Navigation;
    using MvvmCross.ViewModels;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Xamarin.Forms;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using System;

    public class QuestionPickerViewModel : BaseViewModel<SolutionTestModel>
    {
        private bool _isRefreshing;
        private bool _isNotFound;

        public QuestionPickerViewModel(IBookService bookService, IMvxNavigationService navigationService)
        {
            _bookService = bookService;
            _navigationService = navigationService;
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set {
                if (_isRefreshing == value) return;

                SetProperty(ref _isRefreshing, value, nameof(IsRefreshing));
            }
        }

        public bool IsNotFound
        {
            get => _isNotFound;
            set {
                if (_isNotFound == value) return;

                SetProperty(ref _isNotFound, value, nameof(IsNotFound));
            }
        }

        public override async Task Initialize()
        {
            await LoadInitialData();
        }

        /// <summary>
        /// Test must already be set, since its TestId and BookLetType select which solutions are
        /// fetched. A null service result becomes an empty list, so SolutionList is never null
        /// after a load and IsNotFound turns true.
        /// </summary>
        private async Task LoadInitialData()
        {
            await Task.Delay(50);
            var sonuc = await _bookService.GetTestSolutionsAsync(Test.TestId, Test.BookLetType) ?? new List<SolutionModel>();
            // A new collection instance is always assigned here, so the SolutionList setter's
            // equality check passes and the flag updates always run.
            SolutionList = new System.Collections.ObjectModel.ObservableCollection<SolutionModel>(sonuc);
        }

        /// <summary>
        /// Used for refresh: the reload ends by assigning SolutionList, whose setter sets
        /// IsRefreshing back to false.
        /// </summary>
        public ICommand FetchQuestions => new Command(async () => await LoadInitialData());
        
        public ICommand QuestionSelectedCommand => new Command<SolutionModel>(selectedQuestion =>
        {
            // Video wins over image: a question with both an approved video and an image solution
            // opens the video screen. A question with neither only gets a toast.
            if (selectedQuestion.IsVideoApproved)
                ToVideoSolutionCommand.Execute(selectedQuestion);
            else if (selectedQuestion.HasImageSolution)
            {
                // The question object is changed in place, so the list item itself keeps
                // SolutionType set to Image after navigation.
                selectedQuestion.SolutionType = SolutionType.Image;
                ToImageSolutionCommand.Execute(selectedQuestion);
            }
            else UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
        });

        public ICommand ToImageSolutionCommand => new Command<SolutionModel>(async selectedQuestion =>
        {
            if (selectedQuestion.HasImageSolution)
                await _navigationService.Navigate<ImageSolutionViewModel, Tuple<int, SolutionModel>>(new Tuple<int, SolutionModel>(0, selectedQuestion));
            else UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
        });

        public ICommand ToVideoSolutionCommand => new Command<SolutionModel>(async selectedQuestion =>
        {
            if (selectedQuestion.IsVideoApproved)
            {
                // The video screen receives the picked question plus every video-approved question
                // in the current list. For example, with five solutions of which two have approved
                // videos, it gets a list of those two, including the picked one.
                var solutions = SolutionList.Where(c => c.IsVideoApproved).ToList();
                await _navigationService.Navigate<VideoSolutionListViewModel, Tuple<SolutionModel, List<SolutionModel>>>(
                    new Tuple<SolutionModel, List<SolutionModel>>(selectedQuestion, solutions));
            }
            else UserDialogs.Instance.Toast("Çözüm Yayınlanmamış.");
        });

        private SolutionTestModel test;
        public SolutionTestModel Test
        {
            get => test;
            set {
                if (Equals(test, value)) return;

                test = value;

                RaisePropertyChanged(() => Test);
            }
        }

        private string testTitle;
        public string TestTitle
        {
            get => testTitle;
            set {
                if (testTitle == value)
                    return;

                testTitle = value;

                RaisePropertyChanged(() => TestTitle);
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<SolutionModel> _solutionList;
        public System.Collections.ObjectModel.ObservableCollection<SolutionModel> SolutionList
        {
            get => _solutionList;
            set {
                if (Equals(SolutionList, value)) return;

                SetProperty(ref _solutionList, value, nameof(SolutionList));

                // A null or empty list marks the view as not found. Either way the refresh state
                // is cleared, because this setter is where each load finishes.
                IsNotFound = value == null || !value.Any();
                IsRefreshing = false;
            }
        }

        private int questionId;
        public int QuestionId
        {
            get => questionId;
            set {
                if (questionId == value)
                    return;

                questionId = value;

                RaisePropertyChanged(() => QuestionId);
            }
        }

        /// <summary>
        /// MvvmCross runs Prepare before Initialize, which is what lets LoadInitialData read Test.
        /// </summary>
        public override void Prepare(SolutionTestModel param)
        {
            Test = param;
        }

        public ICommand CloseCommand => new Command(async () => await _navigationService.Close(this));
    }
}
