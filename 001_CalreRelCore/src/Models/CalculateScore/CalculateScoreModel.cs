/*
 * Groups the score inputs for one exam (its id and name, plus the lists of score types and
 * sections) as a bindable model that LiteDB can store with ExamId as the document key.
 */
using System;
using System.Collections.Generic;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Exam;
using LiteDB;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Models.CalculateScore
{
    public class CalculateScoreModel : MvxViewModel
    {
        private int _examId;
        private string _examName;

        private List<ScoreTypeModel> _scoreTypes;
        private List<TryingExamSectionModel> _sections;

        /// <summary>
        /// BsonId makes ExamId the LiteDB _id, so two instances with the same ExamId address the
        /// same stored document.
        /// </summary>
        [BsonId]
        public int ExamId
        {
            get => _examId;
            set
            {
                if (_examId == value)
                    return;

                _examId = value;
                RaisePropertyChanged(() => ExamId);
            }
        }

        public string ExamName
        {
            get => _examName;
            set
            {
                if (string.Equals(_examName, value, StringComparison.Ordinal))
                    return;

                _examName = value;
                RaisePropertyChanged(() => ExamName);
            }
        }

        public List<ScoreTypeModel> ScoreTypes
        {
            get => _scoreTypes;
            set
            {
                // List<T> does not override Equals, so this is a reference check: assigning a
                // different list notifies, but adding items to the current list does not.
                if (Equals(_scoreTypes, value))
                    return;

                _scoreTypes = value;
                RaisePropertyChanged(() => ScoreTypes);
            }
        }

        public List<TryingExamSectionModel> Sections
        {
            get => _sections;
            set
            {
                if (Equals(_sections, value))
                    return;

                _sections = value;
                RaisePropertyChanged(() => Sections);
            }
        }
    }
}
