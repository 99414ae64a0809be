/*
 * Describes one menu entry as bindable properties: a display title, the view-model type it refers
 * to, an optional parameter type and value, and an enabled flag. Each setter skips unchanged
 * values and otherwise stores the value and raises PropertyChanged.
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
                if (string.Equals(_title, value, StringComparison.Ordinal))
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
                // Type values are compared by identity, so only a different Type object counts as
                // a change.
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
            get => _parameterValue;
            set
            {
                // object.Equals compares boxed values by their own Equals, so replacing a boxed 5
                // with another boxed 5 raises nothing, and null over null is also ignored.
                if (Equals(_parameterValue, value))
                    return;

                _parameterValue = value;
                RaisePropertyChanged(() => ParameterValue);
                RaisePropertyChanged(() => ParameterValue);
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // IsEnabled defaults to false, so a new entry starts disabled until this is set.
                if (_isEnabled == value)
                    return;

                _isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
                RaisePropertyChanged(() => IsEnabled);
            }
        }
    }
}
