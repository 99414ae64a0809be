/*
 * Describes one menu entry as a bindable model: a display title, the view model Type the entry
 * leads to, an optional parameter Type and value for that target, and whether the entry can be
 * used. Each setter skips work when the new value equals the stored one; otherwise it stores the
 * value and raises PropertyChanged so bound views refresh.
 */
using System;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Models.Common
{
    public class MenuItem : MvxViewModel
    {
        private string _title;
        private Type _viewModelType;
        private Type _parameterType;
        private object _parameterValue;
        private bool _isEnabled;

        public string Title
        {
            get => _title;
            set
            {
                // The ordinal comparison treats titles differing only in letter case as distinct,
                // so such a change does raise a notification.
                if (String.Equals(_title, value, StringComparison.Ordinal))
                    return;

                _title = value;
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => Title);
            }
        }

        public Type ViewModelType
        {
            get => _viewModelType;
            set
            {
                // Type instances compare with ==, so re-assigning the same Type, or null over
                // null, returns without notifying.
                if (_viewModelType == value)
                    return;

                _viewModelType = value;
                RaisePropertyChanged(() => ViewModelType);
                RaisePropertyChanged(() => ViewModelType);
            }
        }

        public Type ParameterType
        {
            get => _parameterType;
            set
            {
                if (_parameterType == value)
                    return;

                _parameterType = value;
                RaisePropertyChanged(() => ParameterType);
                RaisePropertyChanged(() => ParameterType);
            }
        }

        public object ParameterValue
        {
            get => this._parameterValue;
            set
            {
                // Object.Equals handles null on either side and otherwise uses the value's own
                // Equals. Two separately boxed ints holding 5 therefore count as equal, and no
                // notification is raised.
                if (Object.Equals(_parameterValue, value))
                    return;

                this._parameterValue = value;
                this.RaisePropertyChanged(() => ParameterValue);
                this.RaisePropertyChanged(() => ParameterValue);
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // The early return stops a repeated assignment of the same flag from triggering
                // notifications again.
                if (_isEnabled == value)
                    return;

                _isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
                RaisePropertyChanged(() => IsEnabled);
            }
        }
    }
}
