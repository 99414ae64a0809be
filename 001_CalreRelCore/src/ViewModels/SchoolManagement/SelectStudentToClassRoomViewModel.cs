/*
 * Lets a user pick students for one class room and submit them. Navigation passes the class room
 * id to Prepare, and Initialize then loads the suitable students from the school service. Each
 * pick of Student toggles that item's Selected flag through StudentSelectedCommand. SaveCommand
 * sends the ids of the selected items to the service, reports the outcome as a messaging-center
 * BoolMessage under "AddStudentToClassRoom", and closes the page on success or when nothing is
 * selected.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.SchoolManagement;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.SchoolManagement;

public class SelectStudentToClassRoomViewModel : BaseViewModel<int>
{
    private readonly IMvxNavigationService _navigationService;
    private readonly IWorkContext _workContext;
    private readonly ISchoolManageService _schoolManageService;

    private int _classRoomId;
    private ObservableCollection<SelectListItem> _students;
    private SelectListItem _student;
    private MvxNotifyTask _loadInitialData;

    public SelectStudentToClassRoomViewModel(IMvxNavigationService navigationService, IWorkContext workContext, ISchoolManageService schoolManageService)
    {
        _navigationService = navigationService;
        _workContext = workContext;
        _schoolManageService = schoolManageService;
    }

    /// <summary>
    /// MvvmCross calls Prepare before Initialize, so the id is set before loading starts.
    /// </summary>
    public override void Prepare(int param)
    {
        ClassRoomId = param;
    }

    #region Attributies And Properties

    public int ClassRoomId
    {
        get => _classRoomId;
        set
        {
            if (_classRoomId == value)
                return;

            _classRoomId = value;
            RaisePropertyChanged(() => ClassRoomId);
        }
    }

    public ObservableCollection<SelectListItem> Students
    {
        get => _students;
        set
        {
            if (Equals(_students, value))
                return;

            _students = value;
            RaisePropertyChanged(() => Students);
            RaisePropertyChanged(() => StudentSelectedCommand);
        }
    }

    public SelectListItem Student
    {
        get => _student;
        set
        {
            if (Equals(_student, value))
                return;

            _student = value;
            RaisePropertyChanged(() => Student);

            // After the command runs, the property is set back to null so the same item can be
            // picked again to undo it, and that nested set stops here.
            if (_student == null)
                return;

            StudentSelectedCommand.Execute(_student);
            Student = null;
        }
    }


    public ICommand StudentSelectedCommand
    {
        get
        {
            return new Command<SelectListItem>(classRoom =>
            {
                // Every item with the same IntValue is toggled, so a second pick of the same
                // student clears it again.
                foreach (var selectedClassRoom in Students.Where(cr => cr.IntValue == classRoom.IntValue))
                {
                    selectedClassRoom.Selected = !selectedClassRoom.Selected;
                }
                // A new collection instance fails the Equals check in the setter, so Students is
                // announced again and bound views re-read the toggled flags.
                Students = new ObservableCollection<SelectListItem>(Students);
            });
        }
    }

    #endregion

    #region Commands

    public override Task Initialize()
    {
        // Loading runs in the background while Initialize returns at once, and the view can watch
        // LoadInitialDataTask for progress or failure.
        LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);
        return Task.FromResult(0);
    }

    public ICommand CloseCommand => new Command(async () =>
    {
        await _navigationService.Close(this);
    });

    public MvxNotifyTask LoadInitialDataTask
    {
        get => _loadInitialData;
        private set
        {
            if (Equals(_loadInitialData, value))
                return;

            _loadInitialData = value;
            RaisePropertyChanged(() => LoadInitialDataTask);
        }
    }

    async Task LoadInitialData()
    {
        Students = await _schoolManageService.GetSuitableUsersForClassRoom(ClassRoomId);
    }


    public ICommand SaveCommand => new Command(async () =>
    {
        await AddStudentsToClassRoom();
    });

    async Task AddStudentsToClassRoom()
    {
        using (UserDialogs.Instance.Loading("Öğrenciler Sınıfa Ekleniyor"))
        {
            // A null Value converts to 0, while a non-numeric one makes Convert.ToInt32 throw.
            var userIds = Students.Where(c => c.Selected).Select(c => Convert.ToInt32(c.Value)).ToArray();
            // If nothing is selected, or every id is 0, the service is not called; a false message
            // is sent and the page closes.
            if (userIds.Any(c => c != 0))
            {
                var result = await _schoolManageService.AddStudentsToClassRoom(new StudentSelectModel { ClassRoomId = ClassRoomId, UserIds = userIds });
                if (result.IsSuccess)
                {
                    MessagingCenter.Instance.Send(new BoolMessage(true), "AddStudentToClassRoom");
                    await _navigationService.Close(this);
                    return;
                }
                // On failure the page stays open and the service's description is shown in an
                // alert.
                MessagingCenter.Instance.Send(new BoolMessage(false), "AddStudentToClassRoom");
                await UserDialogs.Instance.AlertAsync(result.Description, null, "Tamam");
                return;
            }
            MessagingCenter.Instance.Send(new BoolMessage(false), "AddStudentToClassRoom");
            await _navigationService.Close(this);

        }
    }
    #endregion
}
