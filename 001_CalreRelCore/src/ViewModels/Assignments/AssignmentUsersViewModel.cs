/*
 * Shows the users of a classroom for one assignment and test, loaded through the assignment
 * service after Prepare has stored the navigation parameter and Initialize runs. Picking a user
 * opens the result view if that user has completed the assignment; otherwise it opens the answer
 * view and listens for a solved message that triggers a reload. Every load outcome, including a
 * null result or an exception, ends with a list being assigned, and that assignment also turns off
 * the refresh indicator.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Assignments;
using CalreRel.Core.Models.Assignments.Params;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.MobilOptik;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Assignments
{
    public class AssignmentUsersViewModel : BaseViewModel<AssignmentUsersParam>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAssignmentService _assignmentService;

        public AssignmentUsersViewModel(IMvxNavigationService navigationService, IAssignmentService assignmentService)
        {
            _navigationService = navigationService;
            _assignmentService = assignmentService;
        }
        private AssignmentUsersParam param;
        public AssignmentUsersParam Param
        {
            get => param;
            set
            {
                if (Equals(param, value)) return;
                param = value;
                RaisePropertyChanged(() => Param);
            }
        }

        /// <summary>
        /// Runs before Initialize, so Param is set by the time the first fetch reads its ids.
        /// </summary>
        public override void Prepare(AssignmentUsersParam param)
        {
            Param = param;
        }

        public override async Task Initialize()
        {
            await FetchAssignmentClassRoomUsers();
        }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value) return;

                // The earlier equality check already skips unchanged values, so SetProperty here
                // only stores the value and raises the change.
                SetProperty(ref _isRefreshing, value);
            }
        }

        private List<AssignmentUserApiModel> _assignmentUsers;
        public List<AssignmentUserApiModel> AssignmentUsers
        {
            get => _assignmentUsers;
            set
            {
                if (Equals(_assignmentUsers, value)) return;
                SetProperty(ref _assignmentUsers, value);
                // Each load sets this property, including the empty-list fallbacks, so a
                // pull-to-refresh spinner stops however the load ended.
                IsRefreshing = false;
            }
        }

        private AssignmentUserApiModel _assignmentUser;

        public AssignmentUserApiModel AssignmentUser
        {
            get => _assignmentUser;
            set
            {
                if (Equals(_assignmentUser, value)) return;
                _assignmentUser = value;
                RaisePropertyChanged(() => AssignmentUser);
                if (_assignmentUser == null) return;
                // Selection is turned into an action and then cleared, so the same user can be
                // picked again right away. The null assignment runs this setter again, raises the
                // change for null and stops at the null check above.
                AssignmentUserSelectedCommand.Execute(_assignmentUser);
                AssignmentUser = null;
            }
        }

        public ICommand AssignmentUserSelectedCommand => new Command<AssignmentUserApiModel>(async (model) =>
        {
            await AssignmentUserSelected(model);
        });
        
        private async Task AssignmentUserSelected(AssignmentUserApiModel selectedUser)
        {
            if (selectedUser.IsCompleted)
            {
                await _navigationService.Navigate<AssignmentTestResultViewModel, AssignmentResultParam>(
                    new AssignmentResultParam
                    {
                        AssignmentId = Param.AssignmentId,
                        TestId = Param.TestId,
                        StudentId = selectedUser.UserId
                    });
            }
            else
            {
                // Subscribes before navigating so a message sent while the answer view is open is
                // received here. The handler unsubscribes after the first message, whether or not
                // it reports success, so repeated selections do not stack handlers.
                MessagingCenter.Subscribe<BoolMessage>(this, "AssignmentSolved", async sender =>
                {
                    if (sender.IsSuccess)
                    {
                        await FetchAssignmentClassRoomUsers();
                    }
                    MessagingCenter.Unsubscribe<BoolMessage>(this, "AssignmentSolved");
                });
                await _navigationService.Navigate<AssignmentOptikViewModel, AssignmentOptikParam>(
                    new AssignmentOptikParam()
                    {
                        AssignmentId = Param.AssignmentId,
                        StudentId = selectedUser.UserId,
                        TestId = Param.TestId
                    });
            }
        }

        public ICommand FetchAssignmentClassRoomUsersCommand => new Command(async () =>
        {
            await FetchAssignmentClassRoomUsers();
        });
        private async Task FetchAssignmentClassRoomUsers()
        {
            try
            {
                // A null result gives an empty list. If the service task faults, reading
                // res.Result throws inside the continuation, which faults the awaited task, and
                // the catch below then assigns an empty list.
                await _assignmentService.GetAssignmentClassRoomUsers(Param.AssignmentId, Param.ClassRoomId,Param.TestId).ContinueWith(res =>
                {
                    if (res.IsCompleted == false || res.Result == null)
                    {
                        AssignmentUsers = new List<AssignmentUserApiModel>();
                        return;
                    }

                    AssignmentUsers = res.Result;
                });
            }
            catch (Exception)
            {
                AssignmentUsers = new List<AssignmentUserApiModel>();
            }
        }
    }
}
