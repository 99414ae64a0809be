/*
 * Lets the user pick an exam, choose whether per-user results are included and optionally pass a
 * classroom, then opens a school report in the system browser. SelectExamCommand fills
 * SelectedExam from an exam picker screen, and ChangeCheckCommand flips IncludeUserReport.
 * GetReport checks that an exam is selected and that the current user has a school before building
 * the request from these properties. All commands share the navigation service and work context
 * given to the constructor.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Enums;
using CalreRel.Core.Models.ExamReport;
using CalreRel.Core.Models.SchoolManagement;
using MvvmCross.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.ExamReports
{
    public partial class SchoolReportsViewModel : BaseViewModel
    {
        private ClassRoomModel _classRoom;
        private bool _includeUserReport;
        private SelectExamModel _selectedExam;


        public SchoolReportsViewModel(IMvxNavigationService navigationService, IWorkContext workContext)
        {
            _navigationService = navigationService;
            _workContext = workContext;
        }

        public SelectExamModel SelectedExam
        {
            get => _selectedExam;
            set
            {
                if (Equals(_selectedExam, value)) 
                    return;
                
                SetProperty(ref _selectedExam, value);
            }
        }
        
        public bool IncludeUserReport
        {
            get => _includeUserReport;
            set
            {
                if (_includeUserReport == value) 
                    return;
                
                SetProperty(ref _includeUserReport, value);
                // The command getter builds a new Command on every read, so this notification
                // makes bound views fetch a fresh instance after each toggle.
                RaisePropertyChanged(() => ChangeCheckCommand);
            }
        }
         
        public ClassRoomModel ClassRoom
        {
            get => _classRoom;
            set
            {
                if (Equals(_classRoom, value)) 
                    return;
                
                SetProperty(ref _classRoom, value);
            }
        }
        
        public ICommand SelectExamCommand => new Command(async () =>
        {
            // Opens the picker with an argument of 0 and awaits the picked exam. A null result
            // means nothing was chosen, so the current selection is kept.
            var response = await _navigationService.Navigate<ExamPickerViewModel, int, SelectExamModel>(0);
            
            if(response == null) 
                return;
            
            SelectedExam = response;
        });
        
        public ICommand CloseCommand => new Command(async () =>
        {
            await _navigationService.Close(this);
        });
        
        public ICommand ChangeCheckCommand => new Command(() =>
        {
            IncludeUserReport = !IncludeUserReport;
        });
        
        public ICommand GetReport => new Command(async () =>
        {
            // With no exam selected the null-conditional yields null, so this one test covers both
            // a missing exam and an exam without an id.
            if (SelectedExam?.TryingExamId == null)
            {
                await UserDialogs.Instance.AlertAsync(
                    "Rapor alabilmek için sınav seçilmesi gerekmektedir",
                    okText: "Tamam",
                    cancelToken: default);
                return;
            }
            
            if (!_workContext.CurrentUser.SchoolId.HasValue)
            {
                await UserDialogs.Instance.AlertAsync(
                    "Rapor alabilmek için okulunuzun olması gerekemektedir",
                    okText: "Tamam",
                    cancelToken: default);
                return;
            }
            
            // Interpolated bools become "True" or "False", and a null ClassRoom leaves classRoomId
            // with an empty value.
            await Xamarin.Essentials.Browser.OpenAsync(
                $"{"https://portal.example"}/MepStatistics/ExportReportPdf/GetSchoolReport?"
                + $"tryingExamId={SelectedExam.TryingExamId}"
                + $"&includeUserReport={IncludeUserReport}"
                + $"&schoolId={_workContext.CurrentUser.SchoolId}"
                + $"&classRoomId={ClassRoom?.Id}"
                + $"&isExternal={SelectedExam.IsExternal}");
        });
    }
}
