/*
 * Holds one exam section for binding: identity, lessons and questions, plus a question count,
 * solved count and solved fraction computed on each read from Questions. Their change
 * notifications come from the Questions setter and from an "optionselected" MessagingCenter
 * message subscribed to in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalreRel.Core.ViewModels;
using Xamarin.Forms;
using CalreRel.Core.Models.Options;

namespace CalreRel.Core.Models.OnlineExam
{
    public class ExamSection : BaseViewModel
    {
        private int _id;
        private int _displayOrder;
        private string _name;
        private List<SectionLesson> _lessons;
        private List<ExamQuestion> _questions;

        public ExamSection()
        {
            // The handler does not filter by question, so every subscribed section re-announces
            // both solved-dependent values on each message.
            MessagingCenter.Subscribe<OptionSelectedMessage>(this, "optionselected", (sender) =>
            {
                RaisePropertyChanged(() => Progress);
                RaisePropertyChanged(() => SolvedQuestionCount);
            });
        }

        public int Id
        {
            get => _id;
            set
            {
                if (_id == value)
                    return;

                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        public int DisplayOrder
        {
            get => _displayOrder;
            set
            {
                if (_displayOrder == value)
                    return;

                _displayOrder = value;
                RaisePropertyChanged(nameof(DisplayOrder));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public List<SectionLesson> Lessons
        {
            get => _lessons;
            set
            {
                // Equals on lists compares references, so a new list with equal items still
                // notifies, while in-place edits do not.
                if (Equals(_lessons, value))
                    return;

                _lessons = value;
                RaisePropertyChanged(nameof(Lessons));
            }
        }

        public List<ExamQuestion> Questions
        {
            get => _questions;
            set
            {
                if (Equals(_questions, value))
                    return;

                _questions = value;
                RaisePropertyChanged(nameof(QuestionCount));
                RaisePropertyChanged(nameof(Progress));
                RaisePropertyChanged(nameof(SolvedQuestionCount));
                RaisePropertyChanged(nameof(Questions));
            }
        }

        /// <summary>
        /// Throws if Questions has not been set, and all three derived values read it.
        /// </summary>
        public int QuestionCount => Questions.Count;

        public int SolvedQuestionCount => Questions.Count(c => c.IsSolved);

        /// <summary>
        /// Both operands are cast to double, so 3 solved of 4 gives 0.75 rather than 0, and zero
        /// questions gives NaN instead of throwing.
        /// </summary>
        public double Progress => (double)SolvedQuestionCount / (double)QuestionCount;
    }
}
