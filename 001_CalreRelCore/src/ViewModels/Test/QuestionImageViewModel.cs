/*
 * Shows a single question's image. Prepare stores the question id, which MvvmCross passes in
 * before calling Initialize. Initialize then fetches the image for that id from the test service
 * and assigns it to QuestionImage, whose setter raises the change notification.
 */
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Test
{
    public class QuestionImageViewModel : BaseViewModel<int>
    {
        private string _questionImage;
        private ITestService _testService;


        private int _questionId;

        public QuestionImageViewModel(IMvxNavigationService navigationService,
            ITestService testService)
        {
            _navigationService = navigationService;
            _testService = testService;
        }

        public override async Task Initialize()
        {
            // If Prepare never ran, QuestionId is still 0 and that value is what gets requested.
            QuestionImage = await _testService.GetQuestionImage(QuestionId);
        }

        public string QuestionImage
        {
            get => _questionImage;
            set => SetProperty(ref _questionImage, value);
        }

        public int QuestionId
        {
            get => _questionId;
            set
            {
                // Setting the same id again returns early, so no change notification is raised.
                if (_questionId == value)
                    return;

                _questionId = value;
                RaisePropertyChanged(() => QuestionId);
            }
        }

        public override void Prepare(int param)
        {
            QuestionId = param;
        }

        public ICommand CloseCommand => new Command(async () => await _navigationService.Close(this));
    }
}
