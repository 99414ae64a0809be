/*
 * Describes one exam offered for score calculation: its id and name, whether the user has selected
 * it, and the lists of score types and sections it uses. Each setter returns early when the value
 * is unchanged; otherwise it stores the value and raises PropertyChanged so bound views refresh.
 */
using System;
using System.Collections.Generic;
using CalreRel.Core.Models.Exam;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Models.CalculateScore
{
    public class CalculateScoreModel : MvxViewModel
    {
        private int _examId;
        private string _examName;
        private bool _isSelected;
        private List<ScoreTypeModel> _scoreTypes;
        private List<TryingExamSectionModel> _sections;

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
                if (String.Equals(_examName, value, StringComparison.Ordinal))
                    return;

                _examName = value;
                RaisePropertyChanged(() => ExamName);
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The early return stops a repeated true or false from notifying listeners again.
                if (_isSelected == value)
                    return;

                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public List<ScoreTypeModel> ScoreTypes
        {
            get => _scoreTypes;
            set
            {
                // For a List this Equals is a reference comparison. A new list with the same items
                // still counts as a change, while adding to or removing from the current list
                // raises nothing.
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
                // Same reference rule as ScoreTypes: to get a notification for Sections, assign a
                // different list instance.
                if (Equals(_sections, value))
                    return;

                _sections = value;
                RaisePropertyChanged(() => Sections);
            }
        }
    }
}
