/*
 * Displays an exam result passed in through navigation and lets the user save it under a name.
 * Prepare stores the result and copies its score and lesson-statistic lists into observable
 * collections for binding. SaveScoreCommand prompts for a name, writes it onto the stored result
 * and passes the result to the score service. On success it broadcasts a message so subscribers
 * can refresh. Prepare must run before the command, since the command reads UserResult.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.CalculateScore
{
    public partial class ScoreResultViewModel : MvxViewModel<UserExamResult, string>
    {
        private readonly ICalculateScoreService _calculateScoreService;
        private ObservableCollection<UserLessonStatistic> _userLessonStatistics;
        private UserExamResult _userResult;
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
            catch (Exception)
            {
            }
        }

        public override void Prepare(UserExamResult userResult)
        {
            UserResult = userResult;

            // New collections replace any earlier ones, and each setter raises a change
            // notification for the new instance before the loops fill it item by item.
            UserScoreList = new ObservableCollection<UserScoreModel>();
            UserLessonStatistics = new ObservableCollection<UserLessonStatistic>();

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
        /// The expression-bodied property builds a new Command on every read rather than caching
        /// one.
        /// </summary>
        public ICommand SaveScoreCommand => new Command(async () =>
        {
            PromptResult promptResult = await (UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                InputType = InputType.Name,
                OkText = "Kaydet",
                CancelText = "Kapat",
                Title = "İsim",
            }));

            // A cancelled prompt or a blank or whitespace-only name ends the command without
            // saving or showing any alert.
            if (promptResult.Ok && !string.IsNullOrWhiteSpace(promptResult.Text))
            {
                // The name is written onto the shared UserResult before the save, so it stays set
                // even if the service reports failure.
                UserResult.Name = promptResult.Text;
                ResultStatus response = await _calculateScoreService.SaveCalculatedScore(UserResult);


                if (response.IsSuccess)
                {
                    // The message goes out only on success, flagged as a score rather than a
                    // result, under the "itemadded" key that subscribers must match.
                    MessagingCenter.Send(new NewItemAddedMessage(this, isResult: false, isScore: true), "itemadded");
                }

                // The service's description is shown whether the save succeeded or not.
                await UserDialogs.Instance.AlertAsync(response.Description, null, "Tamam");
            }
        });

        public UserExamResult UserResult
        {
            get => _userResult;
            set
            {
                // Assigning a value that Equals the current one returns early, so no change
                // notification is raised.
                if (Equals(_userResult, value))
                    return;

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
                    return;

                _userLessonStatistics = value;
                RaisePropertyChanged(() => UserLessonStatistics);
            }
        }

        public ObservableCollection<UserScoreModel> UserScoreList
        {
            get => _userScoreList;
            set
            {
                if (Equals(_userScoreList, value))
                    return;

                _userScoreList = value;
                RaisePropertyChanged(() => UserScoreList);
            }
        }
    }
}
