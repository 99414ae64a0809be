/*
 * Lists the classrooms of one assignment and opens the user list for a chosen classroom. Prepare
 * stores the navigation parameter, then Initialize loads the classrooms from the assignment
 * service; the refresh command runs the same load. Storing a new classroom list also clears the
 * refreshing flag. Picking a classroom runs the selection command and then resets the selection to
 * null.
 */
using System;
using MvvmCross.Navigation;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRel.Core.Models.Assignments;
using CalreRel.Core.Models.Assignments.Params;
using System.Windows.Input;
using CalreRel.Core.Services.Interfaces;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Assignments
{
    public class AssignmentClassRoomsViewModel :
        BaseViewModel<AssignmentClassRoomsParam>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAssignmentService _assignmentService;
        private AssignmentClassRoomsParam _param;
        private bool _isRefreshing;
        private List<AssignmentClassRoomApiModel> _assignmentClassRooms;
        private AssignmentClassRoomApiModel _assignmentClassRoom;

        public AssignmentClassRoomsViewModel(IMvxNavigationService navigationService,
            IAssignmentService assignmentService)
        {
            _navigationService = navigationService;
            _assignmentService = assignmentService;
        }
        
        public AssignmentClassRoomsParam Param
        {
            get => _param;
            set {
                if (Equals(_param, value)) return;
                _param = value;
                RaisePropertyChanged(() => Param);
            }
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so Param is set before the fetch reads
        /// Param.AssignmentId.
        /// </summary>
        public override void Prepare(AssignmentClassRoomsParam param) => Param = param;
        
        public override async Task Initialize()
        {
           await FetchAssignmentClassRooms();
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set {
                if (_isRefreshing == value) return;
                SetProperty(ref _isRefreshing, value);
            }
        }
        
        public List<AssignmentClassRoomApiModel> AssignmentClassRooms
        {
            get => _assignmentClassRooms;
            set
            {
                if (Equals(_assignmentClassRooms, value)) return;
                SetProperty(ref _assignmentClassRooms, value);
                // Only a list that differs from the stored one gets here, so the refresh indicator
                // is switched off as part of storing the result.
                IsRefreshing = false;
            }
        }

        public AssignmentClassRoomApiModel AssignmentClassRoom
        {
            get => _assignmentClassRoom;
            set
            {
                if (Equals(_assignmentClassRoom, value)) return;
                _assignmentClassRoom = value;
                RaisePropertyChanged(() => AssignmentClassRoom);
                // Clearing the selection re-enters this setter with null and stops here, so the
                // same classroom can be tapped again to navigate again.
                if (_assignmentClassRoom == null) return;
                AssignmentClassRoomSelectedCommand.Execute(_assignmentClassRoom);
                AssignmentClassRoom = null;
            }
        }
        
        /// <summary>
        /// The target parameter combines the assignment and test ids from Param with the tapped
        /// classroom's id; a new Command is built on every read.
        /// </summary>
        public ICommand AssignmentClassRoomSelectedCommand =>
            new Command<AssignmentClassRoomApiModel>(async (model) =>
            {
                await _navigationService.Navigate<AssignmentUsersViewModel, AssignmentUsersParam>(new AssignmentUsersParam {
                    AssignmentId = Param.AssignmentId,
                    ClassRoomId = model.ClassRoomId,
                    TestId = Param.TestId
                });
            });
        
        public ICommand FetchAssignmentClassRoomCommand =>
            new Command(async () => {
                await FetchAssignmentClassRooms();
            });

        private async Task FetchAssignmentClassRooms()
        {
            IsRefreshing = true;
            try {
                await _assignmentService.GetAssignmentClassRooms(Param.AssignmentId)
                    .ContinueWith(res => {
                        // A faulted or canceled service task also counts as completed, so reading
                        // Result throws inside the continuation; awaiting then rethrows, and the
                        // catch below stores an empty list.
                        if (res.IsCompleted && res.Result != null) {
                            AssignmentClassRooms = res.Result;
                        } else {
                            // A null result becomes an empty list, so the bound list is not left
                            // null after a load.
                            AssignmentClassRooms = new List<AssignmentClassRoomApiModel>();
                        }
                    });
            } catch (Exception) {
                AssignmentClassRooms = new List<AssignmentClassRoomApiModel>();
            }
        }
    }
}
