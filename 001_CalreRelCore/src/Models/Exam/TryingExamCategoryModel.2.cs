/*
 * Bindable category that groups a list of trying exams under an Id and a Name. Each setter skips
 * equal values and otherwise raises a change notification only for the property it sets.
 */
using System;
using System.Collections.Generic;

using MvvmCross.ViewModels;

namespace CalreRel.Core.Models.Exam
{
    public class TryingExamCategoryModel : MvxViewModel
    {
        private int _id;
        private string _name;
        private List<TryingExamModel> _exams;

        #region Properties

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
                if (String.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }


        #region Exams

        public List<TryingExamModel> Exams
        {
            get => _exams;
            set
            {
                // Equals compares list references here. Adding to or removing from the same list
                // raises nothing, and a new list must be assigned for views to be told.
                if (Equals(_exams, value))
                {
                    return;
                }

                _exams = value;
                RaisePropertyChanged(() => Exams);
            }
        }


        #endregion


        #endregion
    }
}
