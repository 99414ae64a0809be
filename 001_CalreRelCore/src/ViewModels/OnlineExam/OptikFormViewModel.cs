/*
 * Holds an exam section and an exam string for a view, with a command that closes it through the
 * navigation service; Prepare fills both properties from the incoming pair, Item1 as section and
 * Item2 as exam.
 */
using System;
using System.Windows.Input;
using CalreRel.Core.Models.OnlineExam;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.OnlineExam
{
    public partial class OptikFormViewModel : BaseViewModel<Tuple<ExamSection, string>>
    {
        private string _exam;
        private ExamSection _section;


        public OptikFormViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public string Exam 
        { 
            get => _exam; 
            set 
            { 
                if (_exam == value)
                    return;

                SetProperty(ref _exam, value);
            } 
        }

        public override void Prepare(Tuple<ExamSection, string> param)
        {
            Section = param.Item1;
            Exam = param.Item2;
        }

        /// <summary>
        /// The getter builds a new Command on every read, so each binding gets its own instance.
        /// </summary>
        public ICommand CloseCommand { get => new Command(async () => await _navigationService.Close(this)); }
        public ExamSection Section
        {
            get => _section;
            set
            {
                // The static Equals accepts null on either side, so clearing or first setting the
                // section still goes through SetProperty.
                if (Equals(_section, value))
                    return;

                SetProperty(ref _section, value);
            }
        }
    }
}
