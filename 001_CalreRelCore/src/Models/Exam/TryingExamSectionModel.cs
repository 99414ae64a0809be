/*
 * Represents one exam section for binding: its lessons and questions, plus counts and a completion
 * ratio recomputed from the questions on each read. The constructor starts with an empty question
 * list and subscribes to the "optionselected" message, so each selection re-announces Progress and
 * SolvedQuestionCount. Assigning a new Questions list re-announces every count.
 */
using CalreRel.Core.Models.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
// ReSharper disable InconsistentNaming

namespace CalreRel.Core.Models.Exam
{
    public class TryingExamSectionModel : ViewModels.BaseViewModel
    {
        public TryingExamSectionModel()
        {
            Questions = new List<QuestionModel>();
            // The handler ignores the sender, so every subscribed section refreshes on any
            // selection, including selections in other sections. The other counts refresh only
            // when Questions is replaced.
            MessagingCenter.Subscribe<OptionSelectedMessage>(this, "optionselected", sender =>
            {
                RaisePropertyChanged(() => Progress);
                RaisePropertyChanged(() => SolvedQuestionCount);
            });
        }
        public string Name
        {
            get { return name; }
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal)) return;
                name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public int SectionId
        {
            get { return sectionId; }
            set
            {
                if (sectionId == value) return;
                sectionId = value;
                RaisePropertyChanged(nameof(SectionId));
            }
        }

        public List<TryingExamLessonModel> Lessons
        {
            get { return lessons; }
            set
            {
                if (Equals(lessons, value)) return;
                lessons = value;
                RaisePropertyChanged(nameof(Lessons));
            }
        }

        public List<QuestionModel> Questions
        {
            get { return questions; }
            set
            {
                if (Equals(questions, value)) return;
                questions = value;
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
        public int NullQuestionCount => Questions.Count(c => !c.IsSolved);
        /// <summary>
        /// A question counts as true on IsTrue alone, while false also requires IsSolved. Solved
        /// equals true plus false only if unsolved questions never report IsTrue.
        /// </summary>
        public int TrueQuestionCount => Questions.Count(c => c.IsTrue);
        public int FalseQuestionCount => Questions.Count(c => c.IsSolved && !c.IsTrue);

        /// <summary>
        /// Solved divided by total: 7 of 20 gives 0.35. With no questions the division is 0.0 / 0,
        /// which yields NaN.
        /// </summary>
        public double Progress => (1d * SolvedQuestionCount) / QuestionCount;

        public double NetCount
        {
            get { return netCount; }
            set
            {
                if (netCount == value) return;
                netCount = value;
                RaisePropertyChanged(nameof(NetCount));
            }
        }

        private string name;
        private int sectionId;
        private List<TryingExamLessonModel> lessons;
        private List<QuestionModel> questions;
        private double netCount;
    }
}
