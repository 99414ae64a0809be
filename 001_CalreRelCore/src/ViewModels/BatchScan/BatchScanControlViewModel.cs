/*
 * Shows an exam's scanned optical-form answers grouped by section so they can be corrected, then
 * saves them as one student's result. Prepare stores the exam and the student parameters, and
 * Initialize then uses them to number questions, build the section groups and report how many
 * answers were read. FinishExam flattens every section's answers into one save request and, on
 * success, opens the result screen and closes this one. The other commands close the screen with
 * confirmation or open the scanner or per-section form screens. All of these read the Exam and
 * BatchOptikParam set in Prepare, so Prepare must run first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.BatchScan.Params;
using CalreRel.Core.Models.MobilOptik.Params;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Options;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.OnlineExam;
using CalreRel.Core.Models;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmHelpers;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.BatchScan
{
    public class BatchScanControlViewModel : BaseViewModel<BatchScanControlParam>
    {


        /// <summary>
        /// Sends the finished answer set to the server in FinishExam.
        /// </summary>
        private readonly IBatchScanService _batchScanService;

        public BatchScanControlViewModel(IMvxNavigationService navigationService, IBatchScanService batchScanService)
        {
            _navigationService = navigationService;
            _batchScanService = batchScanService;
        }

        private OnlineExamModel _exam;

        public OnlineExamModel Exam
        {
            get => _exam;
            set
            {
                // Returns early when the same value is assigned again, so no change notification
                // is raised for it.
                if (Equals(_exam, value))
                    return;

                SetProperty(ref _exam, value);
            }
        }

        private BatchOptikParam _batchOptikParam;

        public BatchOptikParam BatchOptikParam
        {
            get => _batchOptikParam;
            set
            {
                if (Equals(_batchOptikParam, value))
                    return;

                SetProperty(ref _batchOptikParam, value);
            }
        }

        /// <summary>
        /// Called by navigation before Initialize, which reads both values set here.
        /// </summary>
        public override void Prepare(BatchScanControlParam param)
        {
            Exam = param.Exam;
            BatchOptikParam = param.BatchOptikParam;
        }

        private ObservableCollection<Grouping<ExamSection, ExamQuestion>> _groupedQuestions;

        public ObservableCollection<Grouping<ExamSection, ExamQuestion>> GroupedQuestions
        {
            get => _groupedQuestions;
            set
            {
                if (Equals(_groupedQuestions, value))
                    return;

                SetProperty(ref _groupedQuestions, value);
            }
        }

        public override async Task Initialize()
        {
            // Builds answer option groups and per-section numbers only when the exam is not
            // already marked as prepared; otherwise existing answers and numbers stay as they are.
            if (!Exam.SectionQuestionCreated)
            {
                foreach (var sectionItem in Exam.Sections)
                {
                    foreach (var questionItem in sectionItem.Questions)
                    {
                        // Each question gets a fresh option group sized by its own option count.
                        questionItem.OptionGroup = new OptionGroup(questionItem.OptionCount);
                        // Numbering restarts in every section and is one-based; the third question
                        // in a section's list gets number 3.
                        questionItem.SectionQuestionNumber = sectionItem.Questions.IndexOf(questionItem) + 1;
                    }
                }
            }

            // Groups sections by the section objects themselves, so each distinct section gives
            // one group keyed by it and filled with that section's Questions list.
            var groupedList = Exam.Sections.GroupBy(exam => exam).Select(sectionGroup => new Grouping<ExamSection, ExamQuestion>(sectionGroup.Key, sectionGroup.Key.Questions));
            GroupedQuestions = new ObservableCollection<Grouping<ExamSection, ExamQuestion>>(groupedList);

            // Waits 100 ms before the alert below is shown.
            await Task.Delay(100);

            // For mobile-scanned exams, reports the total question count against the count of
            // questions marked as answered across all sections.
            if (Exam.IsMobilOptik)
            {
                UserDialogs.Instance.Alert(
                    $"{Exam.Sections.Sum(c => c.QuestionCount)} sorudan {Exam.Sections.Sum(c => c.SolvedQuestionCount)} soru işaretlenmiş olarak okundu. Bu ekrandan hatalı okumaları düzenleyebilirsiniz.",
                    null, "Tamam");
            }
        }

        /// <summary>
        /// A new Command is created each time the property is read.
        /// </summary>
        public ICommand FinishTestCommand => new Command(async () => await FinishExam());

        private async Task FinishExam()
        {
            // Nothing is saved unless the user confirms for the named student.
            if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
            {
                Message = $"{BatchOptikParam.StudentName} için sınavı kaydetmek istediğinize emin misiniz?",
                OkText = T("common_yes"),
                CancelText = T("common_no")
            }))
            {
                // The loading indicator is disposed when the block exits, on success, failure or
                // exception.
                using (UserDialogs.Instance.Loading($"{BatchOptikParam.StudentName} için sınav sonucu kaydediliyor"))
                {
                    try
                    {
                        // Collects answers from all sections in section order, keeping each
                        // question's id, its per-section number, the chosen answer and its lesson
                        // id.
                        var _userAnswersList = new System.Collections.Generic.List<UserAnswers>();

                        foreach (var section in Exam.Sections)
                        {
                            _userAnswersList.AddRange(section.Questions.Select(c => new UserAnswers
                            {
                                QuestionId = c.Id,
                                QuestionNumber = c.SectionQuestionNumber,
                                UserAnswer = c.UserAnswer,
                                LessonId = c.SectionLessonId
                            }));
                        }

                        // The result is saved for the student from BatchOptikParam, with no
                        // remaining time and the exam's booklet type converted to a nullable int.
                        var FinishExamModel = new FinishExamModel
                        {
                            ExamId = Exam.Id,
                            RemainSeconds = 0,
                            UserAnswers = _userAnswersList,
                            BookLetType = (int?)Exam.BookLetType,
                            UserId = BatchOptikParam.StudentId,
                        };

                        var apiResult = await _batchScanService.SaveUserResult(FinishExamModel);

                        if (apiResult.IsSuccess)
                        {
                            // Success and failure are both broadcast under "ExamResultSaved" with
                            // a true or false flag, so listeners learn the outcome either way.
                            MessagingCenter.Send(new BoolMessage(true), "ExamResultSaved");

                            // The new result id is converted from the response's ExtraData; a
                            // value that cannot convert throws and ends in the catch, which only
                            // logs it.
                            var batchScanExamResultParam = new BatchScanExamResultParam()
                            {
                                ExamResultId = Convert.ToInt32(apiResult.ExtraData),
                                ExamId = Exam.Id,
                                StudentId = BatchOptikParam.StudentId,
                                StudentName = BatchOptikParam.StudentName
                            };

                            // Once navigation to the result screen completes, this screen is
                            // closed, so the result screen takes its place.
                            await _navigationService.Navigate<BatchScanExamResultViewModel, BatchScanExamResultParam>(
                                batchScanExamResultParam).ContinueWith(x =>
                            {
                                return _navigationService.Close(this);
                            });
                        }
                        else
                        {
                            MessagingCenter.Send(new BoolMessage(false), "ExamResultSaved");

                            // Shows the server's description of the failure and stays on this
                            // screen so the answers can be saved again.
                            await UserDialogs.Instance.AlertAsync(apiResult.Description, null, "Tamam");
                        }
                    }
                    catch (Exception exception)
                    {
                        Logs.Log(exception);
                    }
                }
            }
        }

        public ICommand CloseCommand => new Command(async () =>
        {
            // Only an exam not yet marked solved asks for confirmation, since leaving drops the
            // scanned answers; a solved exam closes at once.
            if (!Exam.IsSolved)
            {
                if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
                {
                    Title = "Sınav sonucunu kaydetmeden çıkmak istediğinize emin misiniz?",
                    Message = "Eğer çıkarsanız okutulan cevaplar kaybedilecektir.",
                    OkText = T("common_yes"),
                    CancelText = T("common_no")
                }))
                {
                    await _navigationService.Close(this);
                }
            }
            else
            {
                await _navigationService.Close(this);
            }
        });

        public ICommand OpenMobilOptikCommand => new Command(async () =>
        {
            // Reopens the scanner with the same student parameters; the returned OmrResult is not
            // used here.
            await _navigationService.Navigate<BatchOptikViewModel, BatchOptikParam, OmrResult>(BatchOptikParam);
        });

        public ICommand OpenOptikFormQuestionsCommand => new Command<ExamSection>(async (param) =>
        {
            // Passes the tapped section together with the exam name to the form screen.
            await _navigationService.Navigate<OptikFormViewModel, System.Tuple<ExamSection, string>>(new System.Tuple<ExamSection, string>(param, Exam.Name));
        });
    }
}
