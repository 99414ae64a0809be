/*
 * Backs a form for creating an assignment from a title, description, date range, chosen classrooms
 * and chosen tests. Prepare fills in default dates and an empty test list. The two picker commands
 * open other view models and store what they return. AddAssignmentCommand checks the inputs and
 * sends them to the assignment service as one AddAssignmentModel. On success it broadcasts a true
 * BoolMessage under "AddAssignment" and closes with true; on failure it broadcasts false and stays
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Assignments;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.SchoolManagement;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Assignments;
using CalreRel.Core.ViewModels.SchoolManagement;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Assignments
{
    /// <summary>
    /// Takes a bool when opened and returns a bool when closed: true after a successful save, false
    /// from CloseCommand.
    /// </summary>
    public class AddAssignmentViewModel : BaseViewModel<bool, bool>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAssignmentService _assignmentService;

        private String _Title;
        private String _Description;
        private DateTime _StartDate;
        private DateTime _EndDate;
        private List<ClassRoomModel> _SelectedClassRooms;
        /// <summary>
        /// Display text made from the names of SelectedClassRooms; it is only set by
        /// SelectClassRoomCommand.
        /// </summary>
        private String _SelectedClassRoomStr;
        private List<SelectListItem> _selectedTests;
        private SelectListItem _removedTest;
        private bool _isRefreshing;
        private bool _testsIsRefreshing;

        public AddAssignmentViewModel(IMvxNavigationService navigationService, IAssignmentService assignmentService)
        {
            _navigationService = navigationService;
            _assignmentService = assignmentService;
        }

        /// <summary>
        /// The parameter is not used. SelectedTests must start as a list here, because
        /// SelectTestCommand and AddAssignment call Any() on it without a null check.
        /// </summary>
        public override void Prepare(bool parameter)
        {
            StartDate = DateTime.Now;
            EndDate = DateTime.Now.AddDays(1);
            SelectedTests = new List<SelectListItem>();
        }

        public String Title
        {
            get => _Title;
            set
            {
                if (string.Equals(_Title, value, StringComparison.Ordinal))
                    return;

                _Title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public String Description
        {
            get => _Description;
            set
            {
                if (string.Equals(_Description, value, StringComparison.Ordinal))
                    return;

                _Description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public DateTime StartDate
        {
            get => _StartDate;
            set
            {
                if (DateTime.Equals(_StartDate, value))
                    return;

                _StartDate = value;
                RaisePropertyChanged(() => StartDate);
            }
        }

        public DateTime EndDate
        {
            get => _EndDate;
            set
            {
                if (DateTime.Equals(_EndDate, value))
                    return;

                _EndDate = value;
                RaisePropertyChanged(() => EndDate);
            }
        }

        public List<ClassRoomModel> SelectedClassRooms
        {
            get => _SelectedClassRooms;
            set
            {
                if (Equals(_SelectedClassRooms, value))
                    return;

                _SelectedClassRooms = value;
                RaisePropertyChanged(() => SelectedClassRooms);
            }
        }

        public String SelectedClassRoomStr
        {
            get => _SelectedClassRoomStr;
            set
            {
                if (string.Equals(_SelectedClassRoomStr, value, StringComparison.Ordinal))
                    return;

                _SelectedClassRoomStr = value;
                RaisePropertyChanged(() => SelectedClassRoomStr);
            }
        }

        public List<SelectListItem> SelectedTests
        {
            get => _selectedTests;
            set
            {
                // Equals compares the list references, not their items. Adding to or removing from
                // the same list therefore raises no change, which is why AddTest and RemoveTest
                // reassign a fresh copy.
                if (Equals(_selectedTests, value))
                    return;

                SetProperty(ref _selectedTests, value);
            }
        }

        /// <summary>
        /// Write-only trigger for removing one test. Any non-null value removes that item from
        /// SelectedTests, and the property then resets itself to null.
        /// </summary>
        public SelectListItem RemovedTest
        {
            get => _removedTest;
            set
            {
                if (Equals(_removedTest, value))
                    return;

                _removedTest = value;
                RaisePropertyChanged(() => RemovedTest);

                if (_removedTest == null)
                    return;

                // RemoveTest is started but not awaited, so the item leaves the list about 100 ms
                // after this setter returns.
                RemoveTest(_removedTest);
                // Setting null re-enters this setter, which raises the change and stops at the
                // null check. Because of this, choosing the same item again later still counts as
                // a change.
                RemovedTest = null;
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                    return;

                SetProperty(ref _isRefreshing, value);
            }
        }

        public bool TestsIsRefreshing
        {
            get => _testsIsRefreshing;
            set
            {
                if (_testsIsRefreshing == value)
                    return;

                SetProperty(ref _testsIsRefreshing, value);
            }
        }

        /// <summary>
        /// The getter builds a new Command on every read. A null result from the picker means
        /// nothing was chosen. A test whose IntValue is already in the list is ignored, so the same
        /// test can't be added twice.
        /// </summary>
        public ICommand SelectTestCommand => new Command((async () =>
        {
            var test = await _navigationService.Navigate<TestPickerViewModel, bool, SelectListItem>(true);
            if (test == null) return;

            if (SelectedTests.Any(x => x.IntValue == test.IntValue))
                return;

            await AddTest(test);
        }));

        /// <summary>
        /// Waits 100 ms before appending. It then copies the list into SelectedTests so that the
        /// reference changes and the bound view is notified.
        /// </summary>
        async Task AddTest(SelectListItem test)
        {
            await Task.Delay(100);

            SelectedTests.Add(test);
            SelectedTests = SelectedTests.ToList();
        }

        async Task RemoveTest(SelectListItem test)
        {
            await Task.Delay(100);

            SelectedTests.Remove(test);
            SelectedTests = SelectedTests.ToList();
        }

        public ICommand SelectClassRoomCommand => new Command((async () =>
        {
            // Passes the current selection, which may be null, so the picker can start from it.
            var selectedClassRooms =
                await _navigationService.Navigate<ClassRoomPickerViewModel, List<ClassRoomModel>,
                    List<ClassRoomModel>>(SelectedClassRooms);

            // A null result leaves both the earlier selection and its display text unchanged.
            if (selectedClassRooms == null) return;

            SelectedClassRooms = selectedClassRooms;
            // For example, classrooms named "A" and "B" give "A , B".
            SelectedClassRoomStr = string.Join(" , ", selectedClassRooms.Select(c => c.Name).ToArray());
        }));

        /// <summary>
        /// The checks run in a fixed order: title, then at least one classroom, then at least one
        /// test. The first one that fails shows an alert and returns, so the service is never
        /// called with incomplete input.
        /// </summary>
        async Task AddAssignment()
        {
            if (string.IsNullOrEmpty(Title))
            {
                await UserDialogs.Instance.AlertAsync("Başlık girilmesi gerekiyor.", null, "Tamam");
                return;
            }

            if (SelectedClassRooms == null || !SelectedClassRooms.Any())
            {
                await UserDialogs.Instance.AlertAsync("Sınıf seçilmesi gerekiyor.", null, "Tamam");
                return;
            }

            if (!SelectedTests.Any())
            {
                await UserDialogs.Instance.AlertAsync("Test seçilmesi gerekiyor.", null, "Tamam");
                return;
            }

            // The loading dialog closes when the using block ends, on both the success path and
            // the failure path.
            using (UserDialogs.Instance.Loading("Ödev Ekleniyor"))
            {
                var assignmentAddModel = new AssignmentAddModel
                {
                    Title = Title,
                    Description = Description,
                    StartDate = StartDate,
                    EndDate = EndDate,
                    SelectedClassRoomIds = SelectedClassRooms.Select(c => c.Id).ToList(),
                    SelectedTestIds = SelectedTests.Select(c => c.IntValue).ToList()
                };

                var resultStatus = await _assignmentService.AddAssignment(assignmentAddModel);

                if (resultStatus.IsSuccess)
                {
                    // Listeners registered for "AddAssignment" hear about the result before the
                    // view closes.
                    MessagingCenter.Instance.Send(new BoolMessage(true), "AddAssignment");

                    await _navigationService.Close(this, true);
                }
                else
                {
                    MessagingCenter.Instance.Send(new BoolMessage(false), "AddAssignment");

                    // The form stays open with its inputs kept, so the user can try again after
                    // reading the service's Description.
                    await UserDialogs.Instance.AlertAsync(resultStatus.Description, null, "Tamam");
                }
            }
        }

        /// <summary>
        /// Closes with false, meaning no assignment was added.
        /// </summary>
        public ICommand CloseCommand => new Command((async () => { await _navigationService.Close(this, false); }));

        public ICommand AddAssignmentCommand => new Command((async () => { await AddAssignment(); }));
    }
}
