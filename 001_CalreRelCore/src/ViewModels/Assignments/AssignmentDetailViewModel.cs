/*
 * Shows one assignment and routes the user from its contents to solving, viewing results, entering
 * an activation code or, for users with create permission, the class-room list. MvvmCross passes
 * the assignment id to Prepare, and Initialize then loads the assignment and its contents through
 * FetchAssignment. FetchAssignment is also called by the refresh command, by a successful
 * activation and by a successful solve message. Each load goes through the Assignment setter,
 * which also sets the report and result-list flags. Choosing a content item means setting
 * AssignmentContent, which picks and runs one of the commands.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.AppContext;
using CalreRel.Core.Enums;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.ActivationCode;
using CalreRel.Core.Models.Assignments;
using CalreRel.Core.Models.Assignments.Params;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.MobilOptik;
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Acr.UserDialogs;
using CalreRel.Core.Messenger;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace CalreRel.Core.ViewModels.Assignments
{
    /// <summary>
    /// Takes the assignment id as its navigation parameter.
    /// </summary>
    public class AssignmentDetailViewModel : BaseViewModel<int>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAssignmentService _assignmentService;
        private readonly IWorkContext _workContext;
        private readonly IActivationCodeService _activationCodeService;

        public AssignmentDetailViewModel(
            IMvxNavigationService navigationService
            , IAssignmentService assignmentService
            , IWorkContext workContext
            , IActivationCodeService activationCodeService
            )
        {
            _navigationService = navigationService;
            _assignmentService = assignmentService;
            _workContext = workContext;
            _activationCodeService = activationCodeService;
        }

        private int _assignmentId;
        public int AssignmentId
        {
            get => _assignmentId;
            set
            {
                if (_assignmentId == value)
                    return;
                _assignmentId = value;
                RaisePropertyChanged(() => AssignmentId);
            }
        }

        /// <summary>
        /// This runs before Initialize, which needs AssignmentId to already be set when it loads
        /// the assignment.
        /// </summary>
        public override void Prepare(int parameter)
        {
            AssignmentId = parameter;
        }

        public override async Task Initialize()
        {
            await FetchAssignment();
        }

        /// <summary>
        /// This flag is cleared whenever a non-null assignment arrives through the Assignment
        /// setter.
        /// </summary>
        private bool _isRefreshing;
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

        /// <summary>
        /// A null value closes this view instead of being stored. A failed load stores an empty
        /// model, so the view stays open.
        /// </summary>
        private AssignmentApiModel _assignment;
        public AssignmentApiModel Assignment
        {
            get => _assignment;
            set
            {

                if (Equals(_assignment, value))
                    return;
                // The permission flag and the report flag are only updated for non-null values.
                // Assignment is read after SetProperty, so HasReport uses the new model.
                if (value != null)
                {
                    SetProperty(ref _assignment, value);
                    IsRefreshing = false;

                    // Nothing here sets ShowResultListButton to false, so a user without create
                    // permission keeps its current value.
                    if (_workContext.CurrentUser.IsUserAllowed(DevAppPermissions.Create))
                    {
                        ShowResultListButton = true;
                    }
                    HasReport = !string.IsNullOrEmpty(Assignment.ReportLink);
                }
                else
                {
                    _navigationService.Close(this);
                }
            }
        }

        /// <summary>
        /// This property works as a selection trigger rather than stored state: setting an item
        /// runs one command and then resets the property to null.
        /// </summary>
        private AssignmentApiContentModel _assignmentContent;
        public AssignmentApiContentModel AssignmentContent
        {
            get => _assignmentContent;
            set
            {
                if (Equals(_assignmentContent, value))
                    return;
                _assignmentContent = value;
                RaisePropertyChanged(() => AssignmentContent);

                // The reset at the end of the setter re-enters it with null and stops here, so no
                // command runs twice.
                if (_assignmentContent == null)
                    return;
                // Dispatch order: users with create permission always get the class-room list;
                // otherwise an existing result wins over activation, and activation wins over
                // solving.
                if (_workContext.CurrentUser.IsUserAllowed(DevAppPermissions.Create))
                {
                    AssignmentClassRoomsCommand.Execute(_assignmentContent);
                }
                else if (_assignmentContent.HasResult)
                {
                    AssignmentTestResultCommand.Execute(_assignmentContent);
                }
                else if (_assignmentContent.IsActivationRequired)
                {
                    AssignmentTestActivationCommand.Execute(_assignmentContent);
                }
                else
                {
                    SolveAssignmentCommand.Execute(_assignmentContent);
                }
                // The reset means the same item can be chosen again, because otherwise the
                // equality check would ignore a repeated selection.
                AssignmentContent = null;
            }
        }

        /// <summary>
        /// Each read of a command property builds a new Command, so the view gets a fresh instance
        /// per access. Solving needs both the assignment and the content item to allow it.
        /// </summary>
        public ICommand SolveAssignmentCommand => new Command<AssignmentApiContentModel>(async content =>
        {
            if (Assignment.CanSolvable && content.CanSolvable)
            {
                // Only test content is handled. Any other content type throws.
                switch (content.Type)
                {
                    case AssignmentContentType.Test:
                        // One-shot subscription: after one solved message the assignment is
                        // reloaded only if it succeeded, and the handler always unsubscribes. The
                        // subscription is made before either solving page opens.
                        MessagingCenter.Subscribe<BoolMessage>(this, "AssignmentSolved", async message =>
                        {
                            if (message.IsSuccess)
                            {
                                await FetchAssignment();
                            }
                            MessagingCenter.Unsubscribe<BoolMessage>(this, "AssignmentSolved");
                        });

                        // The action sheet offers two paths. One is the optical-form page, opened
                        // under a loading dialog. The other is the in-app solving page, which
                        // receives the test id and the assignment id as a tuple.
                        var ac = new ActionSheetConfig()
                        .SetTitle("Çözüm tipini seçiniz")
                        .Add("Optik Form Okut", async () =>
                        {
                            using (UserDialogs.Instance.Loading("Yükleniyor"))
                            {
                                await _navigationService.Navigate<AssignmentOptikViewModel, AssignmentOptikParam>(new AssignmentOptikParam() { AssignmentId = AssignmentId, StudentId = _workContext.CurrentUser.Id, TestId = content.TestId });
                            }
                        })
                        .Add("Uygulama üzerinden çöz", async () =>
                        {
                            await _navigationService.Navigate<TestSolveViewModel, Tuple<int, int?>>(new Tuple<int, int?>(content.TestId, AssignmentId));
                        })
                        .SetCancel("İptal");

                        UserDialogs.Instance.ActionSheet(ac);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                // When solving is not allowed, an assignment in progress with a result id opens
                // that result. Otherwise required activation shows a notice and then the prompt,
                // and any remaining case only shows a notice about the time window.
                if (Assignment.InProgress && content.ResultId != null)
                {
                    AssignmentTestResultCommand.Execute(content);
                }
                else if (content.IsActivationRequired)
                {
                    UserDialogs.Instance.Toast("Ödevi çözebilmek için aktivasyon kodu girmeniz gerekmektedir.");
                    AssignmentTestActivationCommand.Execute(content);
                }
                else
                {
                    UserDialogs.Instance.Toast("Ödev için belirlenen süre dışında ödev çözülemez.");
                }
            }

        });

        public ICommand AssignmentTestResultCommand => new Command<AssignmentApiContentModel>(async content =>
        {
            // The student id comes from the loaded assignment, while the optical-form path uses
            // the current user's id.
            await _navigationService.Navigate<AssignmentTestResultViewModel, AssignmentResultParam>(new AssignmentResultParam() { AssignmentId = AssignmentId, StudentId = Assignment.StudentId, TestId = content.TestId });
        });

        public ICommand AssignmentTestActivationCommand => new Command<AssignmentApiContentModel>(async content =>
        {
            var result = await UserDialogs.Instance.PromptAsync(
                new PromptConfig()
                {
                    InputType = InputType.Name,
                    OkText = "Tamam",
                    CancelText = "İptal",
                    Title = "Aktivasyon Kodunuzu Giriniz"
                });

            // Cancelling the prompt does nothing. Blank input is rejected with an alert, and no
            // service call is made.
            if (!result.Ok)
                return;
            if (!string.IsNullOrWhiteSpace(result.Text))
            {
                var registerModel = new RegisterActivationCodeModel() { Code = result.Text };
                var registerResult = await _activationCodeService.RegisterCode(registerModel);
                // On success the service's description is shown briefly and the assignment is
                // reloaded so the content state reflects the activation. On failure the same
                // description is shown in an alert that must be dismissed.
                if (registerResult.IsSuccess)
                {
                    UserDialogs.Instance.Toast(registerResult.Description);
                    await FetchAssignment();
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(registerResult.Description, okText: "Tamam");
                }
            }
            else
            {
                await UserDialogs.Instance.AlertAsync("Aktivasyon Kodu Gerekli", okText: "Tamam");
            }
        });

        public ICommand AssignmentClassRoomsCommand => new Command<AssignmentApiContentModel>(async content =>
        {
            await _navigationService.Navigate<AssignmentClassRoomsViewModel, AssignmentClassRoomsParam>(new AssignmentClassRoomsParam() { AssignmentId = AssignmentId, TestId = content.TestId });
        });

        /// <summary>
        /// Opens the same class-room page, with the same parameters, as
        /// AssignmentClassRoomsCommand.
        /// </summary>
        public ICommand AssignmentResultListCommand => new Command<AssignmentApiContentModel>(async content =>
        {
            await _navigationService.Navigate<AssignmentClassRoomsViewModel, AssignmentClassRoomsParam>(new AssignmentClassRoomsParam() { AssignmentId = AssignmentId, TestId = content.TestId });
        });


        public ICommand FetchAssignmentCommand => new Command(async () =>
        {
            await FetchAssignment();
        });

        /// <summary>
        /// Any exception from the service is caught and replaced by an empty model. This keeps the
        /// view open and still clears IsRefreshing through the setter.
        /// </summary>
        private async Task FetchAssignment()
        {
            try
            {
                Assignment = await _assignmentService.GetAssignmentWithContents(AssignmentId);
            }
            catch (Exception)
            {
                Assignment = new AssignmentApiModel();
            }
        }

        private bool _hasReport;
        public bool HasReport
        {
            get => _hasReport;
            set
            {
                if (_hasReport == value)
                    return;
                _hasReport = value;
                RaisePropertyChanged(() => HasReport);
            }
        }

        /// <summary>
        /// Opens the system browser on a fixed base address followed by the assignment's report
        /// link. HasReport is meant to gate this on a non-empty link.
        /// </summary>
        public ICommand ToReportCommand => new Command(async (content) =>
        {
            await Xamarin.Essentials.Browser.OpenAsync($"https://reports.example/{Assignment.ReportLink}");
        });

        /// <summary>
        /// Bindable visibility flag, raised only when the value actually changes.
        /// </summary>
        private bool _showSolveButton;
        public bool ShowSolveButton
        {
            get => _showSolveButton;
            set
            {
                if (_showSolveButton == value)
                    return;
                _showSolveButton = value;
                RaisePropertyChanged(() => ShowSolveButton);
            }
        }

        private bool _showResultButton;
        public bool ShowResultButton
        {
            get => _showResultButton;
            set
            {
                if (_showResultButton == value)
                    return;
                _showResultButton = value;
                RaisePropertyChanged(() => ShowResultButton);
            }
        }

        /// <summary>
        /// Set to true by the Assignment setter for users with create permission.
        /// </summary>
        private bool _showResultListButton;
        public bool ShowResultListButton
        {
            get => _showResultListButton;
            set
            {
                if (_showResultListButton == value)
                    return;
                _showResultListButton = value;
                RaisePropertyChanged(() => ShowResultListButton);
            }
        }
    }
}
