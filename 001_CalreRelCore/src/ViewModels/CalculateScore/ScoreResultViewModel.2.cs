/*
 * Shows an exam result after the score is calculated and lets the user save it under a name.
 * Navigation passes a UserExamResult, and Prepare copies its score entries and lesson statistics
 * into new observable collections for list binding. SaveScoreCommand prompts for a name through
 * Acr.UserDialogs, stores the name on the result and sends it to
 * ICalculateScoreService.SaveScoreToApi. On a non-null response it broadcasts a
 * NewItemAddedMessage under the key "itemadded", so subscribers elsewhere can react to the new
 * entry.
 */
using Acr.UserDialogs;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services;
using MvvmCross.ViewModels;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.CalculateScore
{
    public partial class ScoreResultViewModel : MvxViewModel<UserExamResult, string>
    {
        private readonly ICalculateScoreService _calculateScoreService;
        private UserExamResult _userResult;
        private ObservableCollection<UserLessonStatistic> _userLessonStatistics;
        private ObservableCollection<UserScoreModel> _userScoreList;

        public ScoreResultViewModel(ICalculateScoreService calculateScoreService)
        {
            _calculateScoreService = calculateScoreService;
        }

        public override async Task Initialize()
        {
            try
            {
                await base.Initialize();
            }
            catch (System.Exception)
            {
            }
        }

        public override void Prepare(UserExamResult userResult)
        {
            UserResult = userResult;
            // Fresh collections are created on every Prepare, so no entries carry over from an
            // earlier result.
            UserScoreList = new ObservableCollection<UserScoreModel>();
            UserLessonStatistics = new ObservableCollection<UserLessonStatistic>();

            // UserScores and UserLessonStatistics must both be non-null, because foreach over null
            // throws.
            foreach (var item in userResult.UserScores)
            {
                UserScoreList.Add(item);
            }

            foreach (var item in userResult.UserLessonStatistics)
            {
                UserLessonStatistics.Add(item);
            }
        }

        /// <summary>
        /// Declared async void so the command can start it without awaiting; the command returns
        /// while the prompt is still open.
        /// </summary>
        private async void SaveScore()
        {
            var result = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                InputType = InputType.Name,
                OkText = "Kaydet",
                CancelText = "Kapat",
                Title = "İsim"
            });

            // Cancelling, or entering only whitespace such as "  ", ends here without saving.
            if (result.Ok && !string.IsNullOrWhiteSpace(result.Text))
            {
                // The name stays on the shared result object even if the save below returns null.
                UserResult.Name = result.Text;
                var response = await _calculateScoreService.SaveScoreToApi(UserResult);
                // A null response counts as not saved, so no message is sent.
                if (response != null)
                {
                    // The key "itemadded" must match the one the subscribers use, or they will not
                    // receive the message.
                    MessagingCenter.Send(new NewItemAddedMessage(this, false, true), "itemadded");
                }
            }
        }

        public ICommand SaveScoreCommand
        {
            get
            {
                return new Command(() =>
                {
                    SaveScore();
                });
            }
        }

        public UserExamResult UserResult
        {
            get => _userResult;
            set
            {
                // Assigning the same instance again raises no notification.
                if (Equals(_userResult, value))
                {
                    return;
                }
                _userResult = value;
                RaisePropertyChanged(() => UserResult);
            }
        }

        public ObservableCollection<UserLessonStatistic> UserLessonStatistics
        {
            get => _userLessonStatistics;
            set
            {
                if (Equals(_userLessonStatistics, value))
                {
                    return;
                }
                _userLessonStatistics = value;
                RaisePropertyChanged(() => UserResult);
            }
        }

        public ObservableCollection<UserScoreModel> UserScoreList
        {
            get => _userScoreList;
            set
            {
                if (Equals(_userScoreList, value))
                {
                    return;
                }
                _userScoreList = value;
                RaisePropertyChanged(() => UserScoreList);
            }
        }
    }
}
