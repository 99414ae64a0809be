/*
 * Drives an exam's detail screen, which lists its sections and lessons, offers related exam
 * results to pick from, and routes the user to solutions, the exam form, results, related exams or
 * a file download. MvvmCross passes the exam to Prepare and then calls Initialize, which builds
 * the related-result list and the grouped section list from it. A messaging subscription made in
 * the constructor reloads the exam from the service when a result is added. Commands read the
 * current Exam and navigate to another view model or show a dialog depending on its solved, active
 * and related-exam flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Navigation;
using MvvmHelpers;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Exam
{
    public partial class ExamDetailViewModel : BaseViewModel<TryingExamModel>
    {
        public ExamDetailViewModel(IMvxNavigationService navigationService, ITryingExamService tryingExamService,
            IDownloadManager downloadManager)
        {
            _navigationService = navigationService;
            _tryingExamService = tryingExamService;
            _downloadManager = downloadManager;
            // Registers this instance for "itemadded" messages, so any later NewItemAddedMessage
            // with that key reaches OnLocationMessage.
            MessagingCenter.Subscribe<NewItemAddedMessage>(this, "itemadded", OnLocationMessage);
        }

        public override async Task Initialize()
        {
            // Question options are created before anything else reads the exam.
            await Exam.CreateQuestionOptions();
            // When there are no selectable related results, the list is not rebuilt and nothing is
            // preselected.
            if (Exam.SelectableRelatedExamResultList != null &&
                Exam.SelectableRelatedExamResultList.Any())
            {
                RelatedExamResultList = new ObservableCollection<SelectListItem>();
                foreach (RelatedExamResultModel relatedExamResult in Exam.SelectableRelatedExamResultList)
                {
                    RelatedExamResultList.Add(new SelectListItem
                    {
                        Text = relatedExamResult.TryingExamResult.Name,
                        Definition = relatedExamResult.TryingExamResult.ScoreString,
                        ExtraData = relatedExamResult
                    });
                }

                // Preselecting the first item goes through the SelectedRelatedExamResult setter,
                // so it can also set Exam.RelatedExamResultModel.
                SelectedRelatedExamResult = RelatedExamResultList.FirstOrDefault();
            }

            // Each section becomes a group header whose items are that section's lessons, for a
            // grouped list view.
            var contents = Exam.Sections.Select(content => new Grouping<TryingExamSectionModel,
                TryingExamLessonModel>(content, content.Lessons));
            GroupedSections = new ObservableCollection<Grouping<TryingExamSectionModel, TryingExamLessonModel>>(contents);
        }

        public TryingExamLessonModel SelectedLesson
        {
            get => _selectedLesson;
            set
            {
                if (Equals(_selectedLesson, value))
                {
                    return;
                }

                // The change is raised before the lesson is handled, so the view sees the
                // selection for a moment.
                _selectedLesson = value;
                RaisePropertyChanged(() => SelectedLesson);
                if (_selectedLesson == null)
                {
                    return;
                }

                // Lessons without any solution are only deselected; nothing opens for them.
                if (_selectedLesson.HasAnySolution)
                {
                    ShowSolutionCommand.Execute(_selectedLesson);
                }

                // Clearing the selection re-enters this setter, which raises the change and
                // returns at the null check, so tapping the same lesson again counts as a new
                // selection.
                SelectedLesson = null;
            }
        }

        /// <summary>
        /// A new Command is built on each read of this property.
        /// </summary>
        public ICommand ShowSolutionCommand => new Command<TryingExamLessonModel>(async (lesson) =>
        {
            // Navigation happens only when the lesson has questions; the solution page gets every
            // question plus the first one as its starting question.
            if (lesson.Questions.Any())
            {
                var content = new Tuple<List<QuestionModel>, QuestionModel>(lesson.Questions.ToList(),
                    lesson.Questions.FirstOrDefault());
                await _navigationService.Navigate<SolutionViewModel, Tuple<List<QuestionModel>, QuestionModel>>(content);
            }
        });

        public ObservableCollection<Grouping<TryingExamSectionModel,
            TryingExamLessonModel>> GroupedSections
        {
            get => _groupedSections;
            set
            {
                if (Equals(_groupedSections, value))
                {
                    return;
                }

                SetProperty(ref _groupedSections, value);
            }
        }

        /// <summary>
        /// Being async void, any exception here would otherwise escape to the caller's context, so
        /// the catch writes it to the console instead.
        /// </summary>
        private async void OnLocationMessage(NewItemAddedMessage message)
        {
            try
            {
                if (!message.IsResultAdded)
                {
                    return;
                }

                if (Exam == null)
                {
                    return;
                }

                // The exam is fetched again by its id so that the screen shows the state after the
                // new result.
                var exam = await _tryingExamService.GetTryingExam(Exam.TryingExamId);
                if (exam == null)
                {
                    return;
                }

                Exam = exam;
                // The button text follows the reloaded solved flag: the result caption once
                // solved, the start caption before.
                Exam.StartOrResultText = Exam.IsSolved
                    ? T("examdetailviewmodel_button_myresult")
                    : T("examdetailviewmodel_button_startexam");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public TryingExamModel Exam
        {
            get => _exam;
            set
            {
                if (Equals(_exam, value))
                {
                    return;
                }

                SetProperty(ref _exam, value);
            }
        }

        public SelectListItem SelectedRelatedExamResult
        {
            get => _selectedRelatedExamResult;
            set
            {
                if (Equals(_selectedRelatedExamResult, value))
                {
                    return;
                }

                SetProperty(ref _selectedRelatedExamResult, value);

                // The selected item's data is copied to the exam only when the exam has no related
                // exam of its own; if ExtraData is not a RelatedExamResultModel the cast gives
                // null.
                if (!Exam.HasRelatedExam && value?.ExtraData != null)
                {
                    Exam.RelatedExamResultModel = value.ExtraData as RelatedExamResultModel;
                }
            }
        }

        public ObservableCollection<SelectListItem> RelatedExamResultList
        {
            get => _relatedExamResultList;
            set
            {
                if (Equals(_relatedExamResultList, value))
                {
                    return;
                }

                SetProperty(ref _relatedExamResultList, value);
            }
        }

        /// <summary>
        /// MvvmCross calls this with the navigation parameter before Initialize, which depends on
        /// Exam being set here.
        /// </summary>
        public override void Prepare(TryingExamModel tryingExam)
        {
            Exam = tryingExam;
        }

        public bool ShowProgressBar
        {
            get => _showProgressBar;
            set
            {
                if (_showProgressBar == value)
                {
                    return;
                }

                SetProperty(ref _showProgressBar, value);
            }
        }


        public int DownloadProgress
        {
            get => _downloadProgress;
            set
            {
                if (_downloadProgress == value)
                {
                    return;
                }

                SetProperty(ref _downloadProgress, value);

                // Any positive progress turns the progress bar on; a value of zero or less leaves
                // it as it is.
                if (value > 0)
                {
                    ShowProgressBar = true;
                }
            }
        }

        public ICommand StartExamCommand => new Command(async () =>
        {
            using (UserDialogs.Instance.Loading("Yükleniyor"))
            {
                // A solved exam opens its result page, and only if a result id exists; without one
                // the command ends with no message.
                if (Exam.IsSolved)
                {
                    using (UserDialogs.Instance.Loading("Sonucunuz Yükleniyor"))
                    {
                        if (!Exam.TryingExamResultId.HasValue)
                        {
                            return;
                        }

                        // The result page gets the exam and a null result, unlike
                        // GotoRelatedExamResultCommand, which passes only a result.
                        var result = new Tuple<TryingExamModel, UserExamResult>(Exam, null);
                        await _navigationService.Navigate<ExamResultViewModel, Tuple<TryingExamModel, UserExamResult>>(result);

                        return;
                    }
                }

                if (Exam.IsActive)
                {
                    // If the related exam is unsolved, the user is asked whether to open it first;
                    // either answer ends the command without starting this exam.
                    if (Exam.HasRelatedExam && !Exam.RelatedExamIsSolved)
                    {
                        var gotoRelatedExamConfirm = await UserDialogs.Instance.ConfirmAsync(
                            new ConfirmConfig
                            {
                                Message = T("examdetailviewmodel_alert_relatedexamnotsolved"),
                                OkText = T("common_yes"),
                                CancelText = T("common_no")
                            });

                        if (gotoRelatedExamConfirm)
                        {
                            GotoRelatedExamCommand.Execute(null);
                        }

                        return;
                    }

                    using (UserDialogs.Instance.Loading(T("examdetailviewmodel_loading_examloading")))
                    {
                        // After navigation to the optical form, this detail page is closed.
                        await _navigationService.Navigate<ExamOpticalFormViewModel, TryingExamModel>(Exam)
                            .ContinueWith(res => _navigationService.Close(this));
                    }
                }
                else
                {
                    // An inactive exam only shows its date information.
                    await UserDialogs.Instance.AlertAsync(Exam.ExamDateInfo);
                }
            }
        });

        public ICommand DownloadExamCommand => new Command(async () =>
        {
            if (!string.IsNullOrEmpty(Exam.DownloadUrl))
            {
                // The saved file name is the exam name plus the URL's extension, for example a
                // name "Deneme" and a URL ending in "/file.pdf" give "Deneme.pdf"; the download is
                // not awaited and the toast shows at once.
                _downloadManager.Download(Exam.DownloadUrl,
                    Exam.TryingExamName + Path.GetExtension(Exam.DownloadUrl));
                UserDialogs.Instance.Toast(T("examdetailviewmodel_loading_examfiledownloadstarted"));
                return;
            }

            await UserDialogs.Instance.AlertAsync(T("examdetailviewmodel_alert_examfilenotfound"));
        });

        public ICommand GotoRelatedExamCommand => new Command(async () =>
        {
            if (Exam.RelatedExamId.HasValue)
            {
                // The related exam is loaded by id and opened in another instance of this view
                // model; nothing happens if the service returns null.
                var exam = await _tryingExamService.GetTryingExam(Exam.RelatedExamId.Value);
                if (exam == null)
                {
                    return;
                }

                await _navigationService.Navigate<ExamDetailViewModel, TryingExamModel>(exam);
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(T("examdetailviewmodel_alert_relatedexamidnotfound"));
            }
        });

        public ICommand GotoRelatedExamResultCommand => new Command(async () =>
        {
            // This reads TryingExamResult from RelatedExamResultModel, which is set from the
            // selected related-result item; the result page gets a null exam and this result.
            if (Exam.RelatedExamResultModel.TryingExamResult != null)
            {
                var result = new Tuple<TryingExamModel, UserExamResult>(null, 
                    Exam.RelatedExamResultModel.TryingExamResult);
                await _navigationService.Navigate<ExamResultViewModel, Tuple<TryingExamModel, UserExamResult>>(result);
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(T("examdetailviewmodel_alert_relatedexamidnotfound"));
            }
        });

        public ICommand GotoExamResultCommand => new Command(async () =>
        {
            // Opens the result page for this exam without the solved and result-id checks made in
            // StartExamCommand.
            var result = new Tuple<TryingExamModel, UserExamResult>(Exam, null);
            await _navigationService.Navigate<ExamResultViewModel, Tuple<TryingExamModel, UserExamResult>>(result);
        });
    }
}
