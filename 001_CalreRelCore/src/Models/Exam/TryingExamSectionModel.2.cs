/*
 * Models one section of a trial exam: its lessons, its questions, and the counts and progress
 * derived from them. The counts are recomputed with LINQ on every read, so the Questions setter
 * raises all of them when a new list is assigned. The constructor starts with an empty question
 * list and subscribes to the "optionselected" message, so that any option selection refreshes
 * Progress and SolvedQuestionCount.
 */
using CalreRel.Core.Models.Options;
using CalreRel.Core.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Exam
{
    public class TryingExamSectionModel: BaseViewModel
    {
        private string _name;
        private int _sectionId;
        private List<TryingExamLessonModel> _lessons;
        private List<QuestionModel> _questions;
        private double _netCount;

        public TryingExamSectionModel()
        {
            // Starts empty so the count properties can be read before Questions is assigned.
            Questions = new List<QuestionModel>();
            // The handler ignores the sender, so every subscribed section refreshes on each
            // selection. The true, false and null counts are not re-raised here.
            MessagingCenter.Subscribe<OptionSelectedMessage>(this, "optionselected", sender =>
            {
                RaisePropertyChanged(() => Progress);
                RaisePropertyChanged(() => SolvedQuestionCount);
            });
        }

        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, System.StringComparison.Ordinal))
                    return;
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
        public int SectionId
        {
            get => _sectionId;
            set
            {
                if (_sectionId == value)
                    return;
                _sectionId = value;
                RaisePropertyChanged(nameof(SectionId));
            }
        }
        public List<TryingExamLessonModel> Lessons
        {
            get => _lessons;
            set
            {
                if (Equals(_lessons, value))
                    return;
                _lessons = value;
                RaisePropertyChanged(nameof(Lessons));
            }
        }

        public List<QuestionModel> Questions
        {
            get => _questions;
            set
            {
                // Compared by reference: adding questions to the current list raises none of the
                // counts.
                if (Equals(_questions, value))
                    return;
                _questions = value;
                RaisePropertyChanged(nameof(QuestionCount));
                RaisePropertyChanged(nameof(Progress));
                RaisePropertyChanged(nameof(SolvedQuestionCount));
                RaisePropertyChanged(nameof(NullQuestionCount));
                RaisePropertyChanged(nameof(TrueQuestionCount));
                RaisePropertyChanged(nameof(FalseQuestionCount));
                RaisePropertyChanged(nameof(Questions));
            }
        }

        public int QuestionCount => Questions.Count;
        
        public int SolvedQuestionCount => Questions.Count(c => c.IsSolved);

        /// <summary>
        /// Counts unsolved questions. Together with SolvedQuestionCount, the two always sum to
        /// QuestionCount.
        /// </summary>
        public int NullQuestionCount => Questions.Count(c => !c.IsSolved);

        /// <summary>
        /// Counts IsTrue alone, while FalseQuestionCount also requires IsSolved. Example: 10
        /// questions with 6 solved, 4 of them true, give Solved 6, Null 4, True 4 and False 2.
        /// </summary>
        public int TrueQuestionCount => Questions.Count(c => c.IsTrue);

        public int FalseQuestionCount => Questions.Count(c => c.IsSolved && !c.IsTrue);

        /// <summary>
        /// The example above gives 0.6. With no questions, 0.0/0.0 yields NaN rather than throwing.
        /// </summary>
        public double Progress => (double)SolvedQuestionCount / (double)QuestionCount;

        /// <summary>
        /// Konunun Netini Tutuyor
        /// </summary>
        public double NetCount
        {
            get => _netCount;
            set
            {
                if (_netCount == value)
                    return;
                _netCount = value;
                RaisePropertyChanged(nameof(NetCount));
            }
        }
    }
}
