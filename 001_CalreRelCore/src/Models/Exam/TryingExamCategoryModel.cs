/*
 * Groups trying exams under one category id and name, and raises a change notification only when a
 * value actually differs from the current one.
 */
using System;
using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Models.Exam
{
    public class TryingExamCategoryModel : MvxViewModel
    {
        public int Id
        {
            get => _id;
            set
            {
                if (_id == value)
                {
                    return;
                }
                _id = value;
                RaisePropertyChanged(() => Id);
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // Compares names ordinally, so a change in letter case counts as a change.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public List<TryingExamModel> Exams
        {
            get => _exams;
            set
            {
                // Compares list references, so adding to or removing from the current list raises
                // nothing. Assign a new list to refresh bindings.
                if (Equals(_exams, value))
                {
                    return;
                }
                _exams = value;
                RaisePropertyChanged(() => Exams);
            }
        }

        private int _id;
        private string _name;
        private List<TryingExamModel> _exams;
    }
}
