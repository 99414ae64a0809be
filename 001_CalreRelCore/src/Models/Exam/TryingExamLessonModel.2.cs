/*
 * Bindable lesson within a trying exam: its ids, name, coefficients, selection command, owning
 * exam and the QuestionModel items it contains. Per-lesson statistics are derived on each read by
 * counting questions with IsSolved, IsTrue and HasSolution. These are notified when the Questions
 * collection is replaced. NetCount is stored rather than derived, so it changes only when
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using MvvmCross.ViewModels;

namespace CalreRel.Core.Models.Exam
{
    public class TryingExamLessonModel : MvxViewModel
    {
        private ObservableCollection<QuestionModel> _questions;
        private int _lessonId;
        private string _name;
        private int _tryingExamCategorySectionLessonId;
        private List<LessonCoefficientModel> _coefficients;
        private ICommand _lessonSelectedCommand;
        private TryingExamModel _exam;
        private double _netCount;

        #region Properties

        /// <summary>
        /// Starting with an empty collection lets the count properties return 0 instead of reading
        /// a null collection.
        /// </summary>
        public TryingExamLessonModel()
        {
            Questions = new ObservableCollection<QuestionModel>();
        }

        #region Questions

        public ObservableCollection<QuestionModel> Questions
        {
            get => _questions;
            set
            {
                if (Equals(_questions, value))
                {
                    return;
                }

                // Every count below is computed from the collection, so replacing it notifies all
                // of them before Questions itself.
                _questions = value;
                RaisePropertyChanged(() => QuestionCount);
                RaisePropertyChanged(() => SolvedQuestionCount);
                RaisePropertyChanged(() => NullQuestionCount);
                RaisePropertyChanged(() => TrueQuestionCount);
                RaisePropertyChanged(() => FalseQuestionCount);
                RaisePropertyChanged(() => HasAnySolution);
                RaisePropertyChanged(() => Questions);

            }
        }



        #endregion

        #region LessonId

        public int LessonId
        {
            get => _lessonId;
            set
            {
                if (_lessonId == value)
                {
                    return;
                }

                _lessonId = value;
                RaisePropertyChanged(() => LessonId);
            }
        }

        #endregion


        #region Name

        public string Name
        {
            get => _name;
            set
            {
                if (String.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }
        #endregion


        #region TryingExamCategorySectionLessonId

        public int TryingExamCategorySectionLessonId
        {
            get => _tryingExamCategorySectionLessonId;
            set
            {
                if (_tryingExamCategorySectionLessonId == value)
                {
                    return;
                }

                _tryingExamCategorySectionLessonId = value;
                RaisePropertyChanged(() => TryingExamCategorySectionLessonId);
            }
        }
        #endregion

        #region LessonCoefficientModel

        /// <summary>
        /// Held for other code; no member of this class reads the coefficients.
        /// </summary>
        public List<LessonCoefficientModel> Coefficients
        {
            get => _coefficients;
            set
            {
                if (Equals(_coefficients, value))
                {
                    return;
                }

                _coefficients = value;
                RaisePropertyChanged(() => Coefficients);
            }
        }

        #endregion

        #region LessonSelectedCommand

        public ICommand LessonSelectedCommand
        {
            get => _lessonSelectedCommand;
            set
            {
                if (Equals(_lessonSelectedCommand, value))
                {
                    return;
                }

                _lessonSelectedCommand = value;
                RaisePropertyChanged(() => LessonSelectedCommand);
            }
        }

        #endregion

        #region Exam

        public TryingExamModel Exam
        {
            get => _exam;
            set
            {
                if (Equals(_exam, value))
                {
                    return;
                }

                _exam = value;
                RaisePropertyChanged(() => Exam);
            }
        }

        #endregion

        #endregion

        #region Monitors

        /// <summary>
        /// Counts are recomputed by LINQ on each read. Example: 10 questions with 7 answered and 5
        /// of those correct give Solved 7, Null 3, True 5, False 2. True plus False always equals
        /// Solved, and Solved plus Null equals QuestionCount.
        /// </summary>
        public int QuestionCount => Questions.Count;
        public int SolvedQuestionCount => Questions.Count(c => c.IsSolved);
        public int NullQuestionCount => Questions.Count(c => !c.IsSolved);
        public int TrueQuestionCount => Questions.Count(c => c.IsTrue);
        public int FalseQuestionCount => Questions.Count(c => c.IsSolved && !c.IsTrue);
        /// <summary>
        /// The null-conditional and the == true check make this return false for a null or empty
        /// collection.
        /// </summary>
        public bool HasAnySolution => Questions?.Any(c => c.HasSolution) == true;

        /// <summary>
        /// Assigned from outside rather than derived from the counts above; only its own
        /// notification is raised.
        /// </summary>
        public double NetCount
        {
            get => _netCount;
            set
            {
                if (_netCount == value)
                {
                    return;
                }

                _netCount = value;
                RaisePropertyChanged(() => NetCount);
            }
        }

        #endregion
    }
}
