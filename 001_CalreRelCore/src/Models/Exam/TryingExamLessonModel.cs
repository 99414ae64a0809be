/*
 * Groups the questions of one lesson within a trying exam and summarizes their answer state. The
 * counts are computed from Questions on every read, using each question's IsSolved, IsTrue and
 * HasSolution. They are raised as changed only when the Questions collection itself is replaced.
 * The lesson also carries its ids, name, coefficients, owning exam and a selection command, all
 * stored without further logic.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MvvmCross.ViewModels;
using System.Linq;

namespace CalreRel.Core.Models.Exam
{
    public class TryingExamLessonModel : MvxViewModel
    {
        #region Constructor

        public TryingExamLessonModel()
        {
            // Starts with an empty collection so the counts work before any question is loaded;
            // they all read zero until then.
            Questions = new ObservableCollection<QuestionModel>();
        }

        #endregion Constructor

        #region Public Properties

        public ObservableCollection<QuestionModel> Questions
        {
            get => _questions;
            set
            {
                // Compares by reference. Adding questions to the current collection, or answering
                // one, raises none of the count notifications here; only assigning a new
                // collection does.
                if (Equals(_questions, value))
                {
                    return;
                }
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

        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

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

        /// <summary>
        /// Stored only; nothing in this class reads the coefficients.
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


        /// <summary>
        /// QuestionCount and the four counts below need a non-null Questions, while HasAnySolution
        /// returns false for null. For 10 questions with 7 answered and 5 of those correct, Solved
        /// is 7, Null is 3, True is 5 and False is 2. Solved plus Null equals QuestionCount, and
        /// True plus False equals Solved.
        /// </summary>
        public int QuestionCount => Questions.Count;
        public int SolvedQuestionCount => Questions.Count(c => c.IsSolved);
        public int NullQuestionCount => Questions.Count(c => !c.IsSolved);
        public int TrueQuestionCount => Questions.Count(c => c.IsTrue);
        public int FalseQuestionCount => Questions.Count(c => c.IsSolved && !c.IsTrue);

        public bool HasAnySolution => Questions?.Any(c => c.HasSolution) == true;

        /// <summary>
        /// Stored as given and not derived from the counts above. The double is compared exactly,
        /// so any differing value raises a change.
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
        #endregion Public Properties

        #region Fields

        private TryingExamModel _exam;
        private ICommand _lessonSelectedCommand;
        private int _lessonId, _tryingExamCategorySectionLessonId;
        private double _netCount;
        private string _name;

        private List<LessonCoefficientModel> _coefficients;
        private ObservableCollection<QuestionModel> _questions;

        #endregion Fields
    }
}
