/*
 * Lists the user's classrooms for a batch scan of one exam and opens the user list for a chosen
 * classroom or for all students. Prepare stores the incoming param, and its ExamId is carried into
 * each navigation to BatchScanUsersViewModel. Initialize then loads classrooms through the school
 * management service. Loading sets IsRefreshing to true, and assigning a different list to
 * ClassRooms clears it, so each load ends the refresh state when its list lands.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.BatchScan.Params;
using CalreRel.Core.Models.SchoolManagement;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.SchoolManagement;
using MvvmCross.Navigation;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace CalreRel.Core.ViewModels.BatchScan
{
    public class BatchScanClassRoomsViewModel : BaseViewModel<BatchScanClassRoomsParam>
    {
        private ISchoolManageService _schoolManageService;


        public BatchScanClassRoomsViewModel(IMvxNavigationService navigationService
           , ISchoolManageService schoolManageService)
        {
            _navigationService = navigationService;
            _schoolManageService = schoolManageService;   
        }
        
        BatchScanClassRoomsParam _param;
        /// <summary>
        /// Set in Prepare, which MvvmCross runs before Initialize, so the commands can read
        /// Param.ExamId.
        /// </summary>
        public BatchScanClassRoomsParam Param
        {
            get => _param;
            set
            {
                if (Equals(_param, value)) return;
                _param = value;
                RaisePropertyChanged(() => Param);
            }
        }
        
        public override void Prepare(BatchScanClassRoomsParam param)
        {
            Param = param;
        }

        public override async Task Initialize()
        {
            await FetchClassRooms();
        }
        
        bool _isRefreshing;
        /// <summary>
        /// Set to true at the start of FetchClassRooms and cleared by the ClassRooms setter, not by
        /// the fetch itself.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if(_isRefreshing == value) return;
                SetProperty(ref _isRefreshing, value);
            }
        }
        
        List<ClassRoomModel> _classRooms;
        public List<ClassRoomModel> ClassRooms
        {
            get => _classRooms;
            set
            {
                // List equality is by reference here, so any new list instance passes this check,
                // notifies, and resets IsRefreshing.
                if(Equals(_classRooms, value)) return;
                SetProperty(ref _classRooms, value);
                IsRefreshing = false;
            }
        }
        
        ClassRoomModel _classRoom;
        public ClassRoomModel ClassRoom
        {
            get => _classRoom;
            // Works as a one-shot selection: a non-null value runs the selection command, and the
            // reset to null re-enters this setter and stops at the null check, so it navigates
            // only once and the same row can be picked again.
            set
            {
                if(Equals(_classRoom, value)) return;
                _classRoom = value;
                RaisePropertyChanged(() => ClassRoom);
                if(_classRoom is null) return;
                ClassRoomSelectedCommand.Execute(_classRoom);
                ClassRoom = null;
            }
        }
        
        /// <summary>
        /// Expression-bodied, so a new Command is built on each read; it sends the picked
        /// classroom's Id with the exam from Param.
        /// </summary>
        public ICommand ClassRoomSelectedCommand =>
            new Command<ClassRoomModel>( async model =>
                await _navigationService.Navigate<BatchScanUsersViewModel, BatchScanUsersParam>(new BatchScanUsersParam
                {
                    ClassRoomId = model.Id,
                    ExamId = Param.ExamId
                })
            );

        public ICommand ManageClassRoomCommand =>
            new Command(async () => 
            await _navigationService.Navigate<ClassRoomsViewModel>());

        /// <summary>
        /// Sends ClassRoomId 0 in place of a classroom's Id, the value this class uses when opening
        /// all students.
        /// </summary>
        public ICommand AllStudentsCommand =>
            new Command(async () =>
            await _navigationService.Navigate<BatchScanUsersViewModel, BatchScanUsersParam>(
                new BatchScanUsersParam {ExamId = Param.ExamId, ClassRoomId = 0}));


        public ICommand FetchAssignmentClassRoomCommand => new Command(async () => await FetchClassRooms());


        /// <summary>
        /// The continuation assigns ClassRooms, and a null result or a caught exception yields an
        /// empty list. For example, if the service returns null, ClassRooms becomes an empty list
        /// and IsRefreshing goes back to false.
        /// </summary>
        async Task FetchClassRooms()
        {
            IsRefreshing = true;
            try{
                await _schoolManageService.GetUserClassRooms().ContinueWith(res =>
                {
                    if (!res.IsCompleted || res.Result is null)
                    {
                        ClassRooms = new List<ClassRoomModel>();
                        return;      
                    }
                    
                    ClassRooms = res.Result;
                });
            }
            catch(Exception)
            {
                ClassRooms = new List<ClassRoomModel>();
            }
        }
        
        async void AssignmentClassRoom(ClassRoomModel model)
        {
            await _navigationService.Navigate<BatchScanUsersViewModel, BatchScanUsersParam>(
                new BatchScanUsersParam {ClassRoomId = model.Id, ExamId = Param.ExamId});
        }
        async void ManageClassRoom()
        {
            await _navigationService.Navigate<ClassRoomsViewModel>();
        }
        async void AllClassStudents()
        {
            await _navigationService.Navigate<BatchScanUsersViewModel, BatchScanUsersParam>(
                new BatchScanUsersParam {ExamId = Param.ExamId, ClassRoomId = 0});    
        }
        
        async void RefreshClassRooms()
        {
            await FetchClassRooms();
        }
        
        /// <summary>
        /// Applies the same rule as the continuation in FetchClassRooms: a null or incomplete
        /// result gives an empty list, otherwise the result is used.
        /// </summary>
        void ExecuteFetchClassRooms(Task<List<ClassRoomModel>> res)
        {
            if (!res.IsCompleted || res.Result is null)
            {
                ClassRooms = new List<ClassRoomModel>();
                return;      
            }
                    
            ClassRooms = res.Result;
        }
    }
}
