/*
 * View model for an assignments list screen. Initialize decides whether the add button shows, from
 * the current user's Create permission, then starts a filter at today and loads the list. Every
 * reload goes through FetchAssignments, which sets IsRefreshing and then replaces the Assignments
 * collection. Reloads come from the first load, the fetch command, a filter reset or a successful
 * add. The Assignments setter clears IsRefreshing and works out IsNotFound. Picking an item opens
 * its detail view by Id and then clears the selection.
 */
using CalreRel.Core.AppContext;
using CalreRel.Core.Helpers;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Assignments;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Assignments
{
    public class AssignmentsViewModel : BaseViewModel
    {
        private IAssignmentService _assignmentService;


        public AssignmentsViewModel(IMvxNavigationService navigationService, IAssignmentService assignmentService, IWorkContext workContext)
        {
            _navigationService = navigationService;
            _assignmentService = assignmentService;
            _workContext = workContext;
        }
        public async override Task Initialize()
        {
            // The permission is read once here, so a later change to the user's rights is not
            // reflected until Initialize runs again.
            ShowAddAssigmentButton = _workContext.CurrentUser.IsUserAllowed(DevAppPermissions.Create);
            Filter = new AssignmentFilter()
            {
                StartDate = DateTime.Today
            };
            await FetchAssignments();
        }

        AssignmentApiModel _assignment;
        public AssignmentApiModel Assignment
        {
            get => _assignment;
            set
            {
                if (Equals(_assignment, value))
                    return;

                _assignment = value;
                RaisePropertyChanged(() => Assignment);
               

                // After running the selection command the setter resets itself to null so the same
                // item can be picked again. The nested set with null raises one more change
                // notification and then stops at the null check.
                if (!(_assignment is null))
                {
                    AssignmentSelectedCommand.Execute(_assignment);
                    Assignment = null;
                }
          
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command.
        /// </summary>
        public ICommand AssignmentSelectedCommand => new Command<AssignmentApiModel>(async (model) => await AssignmentSelected(model));

        bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                    return;
                SetProperty(ref _isRefreshing, value, nameof(IsRefreshing));
            }
        }

        bool _isNotFound;
        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value)
                    return;
                SetProperty(ref _isNotFound, value, nameof(IsNotFound));
            }
        }
        AssignmentFilter _filter;
        public AssignmentFilter Filter
        {
            get => _filter;
            set
            {
                if (Equals(_filter, value))
                    return;
                SetProperty(ref _filter, value, nameof(Filter));
            }
        }

        /// <summary>
        /// Only the parameter "start" clears StartDate; any other value, including null, clears
        /// EndDate. The filter is changed in place, so the Filter setter raises no notification for
        /// it.
        /// </summary>
        public ICommand ResetFilter => new Command<string>(async (cp) =>
        {
            if (cp == "start")
                Filter.StartDate = null;
            else
                Filter.EndDate = null;
            await FetchAssignments();
        });
        private async Task AssignmentSelected(AssignmentApiModel selectedClassRoom)
        {
            await _navigationService.Navigate<AssignmentDetailViewModel, int>(selectedClassRoom.Id);
        }

        public ICommand FetchAssignmentsCommand => new Command(async () => await FetchAssignments());
        ObservableCollection<AssignmentApiModel> _assignments;
        public ObservableCollection<AssignmentApiModel> Assignments
        {
            get => _assignments;
            set
            {
                if (Equals(_assignments, value))
                    return;
                SetProperty(ref _assignments, value, nameof(Assignments));
                // A null or empty list makes IsNotFound true. Clearing IsRefreshing here ends the
                // refresh on every path below, because each path assigns a new collection.
                IsNotFound = (value == null || !value.Any());
                IsRefreshing = false;
            }
        }

        private async Task FetchAssignments()
        {
            IsRefreshing = true;
            await Task.Delay(100);
            try
            {
                // The continuation runs once the service task has finished. A faulted task still
                // counts as completed, so reading Result there rethrows, which faults the awaited
                // continuation and lands in the catch.
                await _assignmentService.GetUserAssignments(Filter).ContinueWith((res) =>
                {
                    if (res.IsCompleted && !(res.Result is null))
                        Assignments = new ObservableCollection<AssignmentApiModel>(res.Result);
                    else Assignments = new ObservableCollection<AssignmentApiModel>();
                });
            }
            catch (Exception)
            {
                // Any failure shows an empty list, so IsNotFound becomes true and IsRefreshing
                // false.
                Assignments = new ObservableCollection<AssignmentApiModel>();
            }

        }
        bool _showAddAssigmentButton;
        public bool ShowAddAssigmentButton
        {
            get => _showAddAssigmentButton;
            set
            {
                if (_showAddAssigmentButton == value)
                    return;
                _showAddAssigmentButton = value;
                RaisePropertyChanged(() => ShowAddAssigmentButton);
            }
        }
        public ICommand AddAssignmentCommand => new Command(async () =>
        {
            // The subscription is made before navigating. The handler removes itself after the
            // first "AddAssignment" message, so each tap handles one reply and reloads only when
            // it reports success.
            MessagingCenter.Subscribe<BoolMessage>(this, "AddAssignment", (sender) =>
                {
                    if (sender.IsSuccess)
                        FetchAssignmentsCommand.Execute(null);
                    MessagingCenter.Unsubscribe<BoolMessage>(this, "AddAssignment");
                }, null);

            // The bool this navigation returns is not used; the reload after an add comes from the
            // message above.
            await _navigationService.Navigate<AddAssignmentViewModel, bool, bool>(true);
        });
    }
}
