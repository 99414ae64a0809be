/*
 * Builds the state behind a side navigation menu: one command per destination page, plus a
 * visibility flag and a display label for most menu entries. The constructor subscribes to a
 * "settingsupdated" message, and each time that message arrives it recomputes every label and flag
 * from the app-wide settings, the current user's permissions and, for most entries, the current
 * network state. Until the first such message arrives, every Show flag keeps its default of false
 * and every label is null. The commands navigate through the injected navigation service. Sign-out
 * is the only one that confirms with the user first and then runs as a tracked task.
 */
using System ;
using System.Threading.Tasks ;
using System.Windows.Input ;
using Acr.UserDialogs ;
using MvvmCross.Navigation ;
using MvvmCross.ViewModels ;
using CalreRel.Core.AppContext ;
using CalreRel.Core.Helpers ;
using CalreRel.Core.Messenger ;
using Xamarin.Essentials ;
using Xamarin.Forms ;
using CalreRel.Core.ViewModels.About ;
using CalreRel.Core.ViewModels.Account ;
using CalreRel.Core.ViewModels.ActivationCode ;
using CalreRel.Core.ViewModels.Assignments ;
using CalreRel.Core.ViewModels.Books ;
using CalreRel.Core.ViewModels.CalculateScore ;
using CalreRel.Core.ViewModels.Contact ;
using CalreRel.Core.ViewModels.Events ;
using CalreRel.Core.ViewModels.ExamReports ;
using CalreRel.Core.ViewModels.Home ;
using CalreRel.Core.ViewModels.Main ;
using CalreRel.Core.ViewModels.SchoolManagement ;
using CalreRel.Core.ViewModels.Solution ;
using CalreRel.Core.ViewModels.UserStatistics ;
using CalreRel.Core.ViewModels.VideoLessons ;
using CalreRel.Core.ViewModels.SmartBook ;
using CalreRel.Core.ViewModels.OnlineExam ;

namespace CalreRel.Core.ViewModels.Main
{
    /// <summary>
    /// Each bindable property below stores its value in a private field and raises a change
    /// notification only when the value actually changes. Re-sending the same settings therefore
    /// leaves the bound view alone.
    /// </summary>
    public class LeftMenuViewModel : BaseViewModel
    {


        /// <summary>
        /// The two injected services are stored before the subscription is made. The message
        /// handler reads _workContext, so it would fail if it ran without it being set.
        /// </summary>
        public LeftMenuViewModel (IMvxNavigationService navigationService, IWorkContext workContext)
        {
            _navigationService = navigationService ;
            _workContext = workContext ;
            // The message payload (sender) is never read. The message only signals that the
            // handler should re-read everything from AppContext.Settings and the current user.
            MessagingCenter.Subscribe <BoolMessage> (this, "settingsupdated", sender =>
            {
                // If nobody is signed in, the handler leaves every flag and label as it was, so
                // CurrentUser is only dereferenced when a user is authenticated.
                if (!_workContext.CurrentUserIsAuthenticated) return ;
                // Connectivity is sampled once per message, so the entries that depend on it do
                // not change when the network changes later. They change only when the next
                // "settingsupdated" message arrives. Only NetworkAccess.Internet counts as
                // connected; ConstrainedInternet, Local and None all hide those entries.
                var connected = Connectivity.NetworkAccess == NetworkAccess.Internet ;

                // Books visibility needs two things: the settings switch and the ShowBooksMenu
                // permission. It does not depend on connectivity. For example, ShowBooks = true
                // with the permission granted shows the entry even while offline.
                ShowBooks = AppContext.Settings.ShowBooks && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.ShowBooksMenu) ;
                BooksText = AppContext.Settings.BooksText ;
                SolutionsText = AppContext.Settings.SolutionsText ;
                // Solutions needs all three conditions. With settings on and the permission
                // granted, but NetworkAccess equal to Local, the && chain yields false and the
                // entry is hidden.
                ShowSolutions = AppContext.Settings.ShowSolutions && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.ShowSolutions) && connected ;
                OnlineExamsText = AppContext.Settings.OnlineExamsText ;
                ShowOnlineExams = AppContext.Settings.ShowOnlineExams && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.ShowOnlineExams) && connected ;
                AppEventText = AppContext.Settings.AppEventText ;
                ShowAppEvents = AppContext.Settings.ShowAppEvents && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.ShowAppEvents) && connected ;
                StatisticsText = AppContext.Settings.StatisticsText ;
                ShowStatistics = AppContext.Settings.ShowStatistics && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.ShowStatistics) && connected ;
                CalculatePointText = AppContext.Settings.CalculatePointText ;
                // Like books and smart books, the calculate-point entry ignores connectivity, so
                // it stays visible offline when the setting and the permission allow it.
                ShowCalculatePoint = AppContext.Settings.ShowCalculatePoint && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.ShowCalculatePoint) ;
                ContactText = AppContext.Settings.ContactText ;
                ShowContact = AppContext.Settings.ShowContact && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.ShowContact) && connected ;
                // The sign-out label is refreshed here, but no visibility flag exists for
                // sign-out. Its visibility is not controlled by this view model.
                SignOutText = AppContext.Settings.SignOutText ;
                // Class rooms visibility is gated by the AddClassToSchool permission.
                // ClassRoomsPageCommand checks that same permission again before navigating.
                ShowClassRooms = AppContext.Settings.ShowClassRooms && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.AddClassToSchool) && connected ;
                ClassRoomsText = AppContext.Settings.ClassRoomsText ;
                ShowAssignments = AppContext.Settings.ShowAssignments && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.ShowAssignments) && connected ;
                AssignmentsText = AppContext.Settings.AssignmentsText ;

                // Smart books are gated by the DownloadBook permission rather than a dedicated
                // show permission, and connectivity is not checked.
                ShowSmartBooks = AppContext.Settings.ShowSmartBooks && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.DownloadBook) ;
                SmartBooksText = AppContext.Settings.SmartBooksText ;

                // Activation codes and video lessons both need the setting, their permission and
                // an Internet connection.
                ShowActivationCodes = AppContext.Settings.ShowActivationCodes && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.ShowActivationCodes) && connected ;
                ActivationCodesText = AppContext.Settings.ActivationCodesText ;
                ShowVideoLessons = AppContext.Settings.ShowVideoLessons && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.ShowVideoLessons) && connected ;
                VideoLessonsText = AppContext.Settings.VideoLessonsText ;

                // Exam and school reports follow the same three-part rule, each with its own
                // setting and permission.
                ShowExamReports = AppContext.Settings.ShowExamReports && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.ShowExamReports) && connected ;
                ExamReportsText = AppContext.Settings.ExamReportsText ;
                ShowSchoolReports = AppContext.Settings.ShowSchoolReports && _workContext.CurrentUser.IsUserAllowed (DevAppPermissions.ShowSchoolReports) && connected ;
                SchoolReportsText = AppContext.Settings.SchoolReportsText ;
            }) ;

        }

        /// <summary>
        /// The label is built from the platform-reported version string of the installed app,
        /// prefixed with "v:".
        /// </summary>
        public string AppVersion => $"v:{AppInfo.VersionString}" ;

        /// <summary>
        /// Falls back to the first and last name when the user has no title. For example, an empty
        /// UserTitle with FirstName "Ann" and LastName "Lee" yields "Ann Lee".
        /// </summary>
        public string UserTitle
        {
            get
            {
                // When CurrentUser is null, the null-conditional makes UserTitle null, so the
                // fallback runs and concatenates two nulls around a space. The result is " ".
                if (string.IsNullOrEmpty (_workContext.CurrentUser?.UserTitle))
                    return _workContext?.CurrentUser?.FirstName + " " + _workContext?.CurrentUser?.LastName ;

                return _workContext?.CurrentUser?.UserTitle ;
            }
        }

        public string Avatar => _workContext?.CurrentUser?.AvatarStr ;

        /// <summary>
        /// An avatar counts as present only when it is non-empty and differs from one specific
        /// fixed string. A null AvatarStr gives false without reaching the comparison.
        /// </summary>
        public bool HasAvatar => !string.IsNullOrEmpty (Avatar) && Avatar != "\udb82\udf55" ;

        /// <summary>
        /// Every command getter builds a new Command on each read, so the bound view gets a fresh
        /// instance per binding evaluation. No command holds state between executions.
        /// </summary>
        public ICommand ShowRootTabViewModelCommand => new Command (async () => await _navigationService.Navigate <HomeViewModel> ()) ;

        public ICommand ShowSolutionsViewModelCommand => new Command (async () => await _navigationService.Navigate <SolutionListViewModel> ()) ;

        public ICommand ShowContactViewModelCommand => new Command (async () => await _navigationService.Navigate <ContactViewModel> ()) ;

        public ICommand ShowBookViewModelCommand => new Command (async () => await _navigationService.Navigate <BookListViewModel> ()) ;

        public ICommand ShowSmartBooksViewModelCommand => new Command (async () => await _navigationService.Navigate <SmartBookListViewModel> ()) ;

        public ICommand ShowTryingExamCategoryViewModelCommand => new Command (async () => await _navigationService.Navigate <ExamsViewModel> ()) ;

        /// <summary>
        /// Both this command and SignOut go to the navigation service's first page. This one does
        /// so without signing out or asking for confirmation.
        /// </summary>
        public ICommand ShowLoginViewModelCommand => new Command (async () => await _navigationService.NavigateToFirstPage ()) ;

        public ICommand ShowProfileViewModelCommand => new Command (async () => await _navigationService.Navigate <ProfileViewModel> ()) ;

        /// <summary>
        /// DateTime.Now is evaluated inside the lambda, so the events page receives the time of the
        /// tap, not the time the command was created.
        /// </summary>
        public ICommand ShowEventsListViewModelCommand => new Command (async () => await _navigationService.Navigate <EventsViewModel , DateTime> (DateTime.Now)) ;

        public ICommand CalculateScoreViewModelCommand => new Command (async () => await _navigationService.Navigate <ScoreTypesViewModel> ()) ;

        public ICommand ShowUserStatisticsViewModelCommand => new Command (async () => await _navigationService.Navigate <UserStatisticsViewModel> ()) ;

        public ICommand ShowExamReportsCommand => new Command (async () => await _navigationService.Navigate <ExamReportsViewModel> ()) ;

        public ICommand ShowSchoolReportsCommand => new Command (async () => await _navigationService.Navigate <SchoolReportsViewModel> ()) ;

        /// <summary>
        /// Navigation happens only for an authenticated user holding AddClassToSchool. In any other
        /// case the tap does nothing and no message is shown.
        /// </summary>
        public ICommand ClassRoomsPageCommand
        {
            get
            {
                return new Command (async () =>
                {
                    // This guard runs before the permission check because the check dereferences
                    // CurrentUser.
                    if (!_workContext.CurrentUserIsAuthenticated) return ;

                    if (_workContext.CurrentUser.IsUserAllowedAnyOf (DevAppPermissions.AddClassToSchool)) await _navigationService.Navigate <ClassRoomsViewModel> () ;
                }) ;
            }
        }

        public ICommand AssignmentsPageCommand => new Command (async () => await _navigationService.Navigate <AssignmentsViewModel> ()) ;

        /// <summary>
        /// Unlike the class rooms command, this one does not check permissions at execution time.
        /// It relies on ShowActivationCodes to keep the entry hidden.
        /// </summary>
        public ICommand ShowActivationCodesCommand
        {
            get
            {
                return new Command (async () => await _navigationService.Navigate <ActivationCodeListViewModel> ()) ;
            }
        }

        public ICommand ShowVideoLessonsCommand
        {
            get
            {
                return new Command (async () => await _navigationService.Navigate <VideoLessonListViewModel> ()) ;
            }
        }

        /// <summary>
        /// The about page opens only for an authenticated admin user. Other users' taps are
        /// silently ignored.
        /// </summary>
        public ICommand AboutCommand
        {
            get
            {
                return new Command (async () =>
                {

                    if (!_workContext.CurrentUserIsAuthenticated) return ;
                    if (_workContext.CurrentUser.IsAdmin) await _navigationService.Navigate <AboutViewModel> () ;
                }) ;
            }
        }

        /// <summary>
        /// Opens the settings page, which has no visibility flag or label in this view model.
        /// </summary>
        public ICommand EditSettingCommand => new Command (async () => await _navigationService.Navigate <SettingsViewModel> ()) ;

        /// <summary>
        /// Holds the task created by the most recent sign-out, so the view can bind to its state.
        /// </summary>
        private MvxNotifyTask signoutusertask ;

        /// <summary>
        /// The setter is private, so only SignOutCommand can replace the tracked task.
        /// </summary>
        public MvxNotifyTask SignOutUserTask
        {
            get => signoutusertask ;
            private set
            {
                // Equals on two distinct MvxNotifyTask instances is reference equality here. A new
                // sign-out therefore always replaces the previous task and raises a notification.
                if (Equals (signoutusertask , value)) return ;
                signoutusertask = value ;
                RaisePropertyChanged (() => SignOutUserTask) ;
            }
        }

        /// <summary>
        /// Sign-out runs only after the user confirms. The dialog texts come from T lookups using
        /// the keys shown.
        /// </summary>
        public ICommand SignOutCommand
        {
            get
            {
                return new Command (async () =>
                {
                    // Cancelling, or dismissing the dialog with a false result, returns before any
                    // sign-out work starts.
                    if (!await UserDialogs.Instance.ConfirmAsync (
                    new ConfirmConfig
                    {
                        Message = T ("leftmenupagemodel_confirm_areyousuretosignout") ,
                        OkText = T ("common_yes") ,
                        CancelText = T ("common_cancel")
                    }))
                        return ;

                    // MvxNotifyTask.Create starts SignOut and wraps it. An exception from SignOut
                    // is captured on the task object rather than thrown into the Command's async
                    // lambda.
                    SignOutUserTask = MvxNotifyTask.Create (SignOut) ;
                    await RaisePropertyChanged (() => SignOutUserTask) ;
                }) ;
            }
        }

        /// <summary>
        /// The three steps run strictly in order. The session is signed out first, then the
        /// navigation service returns to the first page, and only after both awaits finish is the
        /// success toast shown. If either await throws, the toast is skipped.
        /// </summary>
        private async Task SignOut ()
        {
            // The false argument is passed through to SignOutAsync unchanged. Its effect is
            // decided by the work context.
            await _workContext.SignOutAsync (false) ;
            await _navigationService.NavigateToFirstPage () ;
            UserDialogs.Instance.Toast (T ("common_signoutsuccessfull")) ;
        }

        /// <summary>
        /// The label fields start as null. The ordinal comparison in each setter treats null equal
        /// to null, so an unchanged null label raises no notification.
        /// </summary>
        private string booksText ;

        public string BooksText
        {
            get => booksText ;
            set
            {
                // Ordinal comparison means a label differing only in case, such as "Books" versus
                // "books", still counts as a change and notifies.
                if (string.Equals (booksText , value , StringComparison.Ordinal)) return ;
                booksText = value ;
                RaisePropertyChanged (() => BooksText) ;
            }
        }

        /// <summary>
        /// The visibility fields default to false, so the entry stays hidden until an authenticated
        /// "settingsupdated" message computes true for it.
        /// </summary>
        private bool showBooks ;

        public bool ShowBooks
        {
            get => showBooks ;
            set
            {
                // A plain equality check stops repeated identical recomputations from
                // re-triggering layout in the bound view.
                if (showBooks == value) return ;
                showBooks = value ;
                RaisePropertyChanged (() => ShowBooks) ;
            }
        }

        private string solutionsText ;

        public string SolutionsText
        {
            get => solutionsText ;
            set
            {
                if (string.Equals (solutionsText , value , StringComparison.Ordinal)) return ;
                solutionsText = value ;
                RaisePropertyChanged (() => SolutionsText) ;
            }
        }

        private bool showSolutions ;

        public bool ShowSolutions
        {
            get => showSolutions ;
            set
            {
                if (showSolutions == value) return ;
                showSolutions = value ;
                RaisePropertyChanged (() => ShowSolutions) ;
            }
        }

        /// <summary>
        /// The online exams label and flag are filled from the same settings object in the handler.
        /// The flag also needs ShowOnlineExams permission and Internet access.
        /// </summary>
        private string onlineExamsText ;

        public string OnlineExamsText
        {
            get => onlineExamsText ;
            set
            {
                if (string.Equals (onlineExamsText , value , StringComparison.Ordinal)) return ;
                onlineExamsText = value ;
                RaisePropertyChanged (() => OnlineExamsText) ;
            }
        }

        private bool showOnlineExams ;

        public bool ShowOnlineExams
        {
            get => showOnlineExams ;
            set
            {
                if (showOnlineExams == value) return ;
                showOnlineExams = value ;
                RaisePropertyChanged (() => ShowOnlineExams) ;
            }
        }

        /// <summary>
        /// Label for the app events entry, whose command opens the events page at the current time.
        /// </summary>
        private string appEventText ;

        public string AppEventText
        {
            get => appEventText ;
            set
            {
                if (string.Equals (appEventText , value , StringComparison.Ordinal)) return ;
                appEventText = value ;
                RaisePropertyChanged (() => AppEventText) ;
            }
        }

        private bool showAppEvents ;

        public bool ShowAppEvents
        {
            get => showAppEvents ;
            set
            {
                if (showAppEvents == value) return ;
                showAppEvents = value ;
                RaisePropertyChanged (() => ShowAppEvents) ;
            }
        }

        /// <summary>
        /// Statistics visibility requires the setting, the ShowStatistics permission and an
        /// Internet connection at message time.
        /// </summary>
        private bool showStatistics ;

        public bool ShowStatistics
        {
            get => showStatistics ;
            set
            {
                if (showStatistics == value) return ;
                showStatistics = value ;
                RaisePropertyChanged (() => ShowStatistics) ;
            }
        }

        private string statisticsText ;

        public string StatisticsText
        {
            get => statisticsText ;
            set
            {
                if (string.Equals (statisticsText , value , StringComparison.Ordinal)) return ;
                statisticsText = value ;
                RaisePropertyChanged (() => StatisticsText) ;
            }
        }

        /// <summary>
        /// Label for the calculate-point entry, whose command opens the score types page.
        /// </summary>
        private string calculatePointText ;

        public string CalculatePointText
        {
            get => calculatePointText ;
            set
            {
                if (string.Equals (calculatePointText , value , StringComparison.Ordinal)) return ;
                calculatePointText = value ;
                RaisePropertyChanged (() => CalculatePointText) ;
            }
        }

        private bool showCalculatePoint ;

        public bool ShowCalculatePoint
        {
            get => showCalculatePoint ;
            set
            {
                if (showCalculatePoint == value) return ;
                showCalculatePoint = value ;
                RaisePropertyChanged (() => ShowCalculatePoint) ;
            }
        }

        private string contactText ;

        public string ContactText
        {
            get => contactText ;
            set
            {
                if (string.Equals (contactText , value , StringComparison.Ordinal)) return ;
                contactText = value ;
                RaisePropertyChanged (() => ContactText) ;
            }
        }

        private bool showContact ;

        public bool ShowContact
        {
            get => showContact ;
            set
            {
                if (showContact == value) return ;
                showContact = value ;
                RaisePropertyChanged (() => ShowContact) ;
            }
        }

        /// <summary>
        /// Sign-out label, set from settings whenever an authenticated settings message arrives.
        /// </summary>
        private string signOutText ;

        public string SignOutText
        {
            get => signOutText ;
            set
            {
                if (string.Equals (signOutText , value , StringComparison.Ordinal)) return ;
                signOutText = value ;
                RaisePropertyChanged (() => SignOutText) ;
            }
        }

        /// <summary>
        /// When true, the class rooms entry is shown. The command still re-checks authentication
        /// and permission on tap.
        /// </summary>
        private bool showClassRooms ;

        public bool ShowClassRooms
        {
            get => showClassRooms ;
            set
            {
                if (showClassRooms == value) return ;
                showClassRooms = value ;
                RaisePropertyChanged (() => ShowClassRooms) ;
            }
        }

        /// <summary>
        /// Class rooms label, assigned just after the ShowClassRooms flag in the handler.
        /// </summary>
        private string classRoomsText ;

        public string ClassRoomsText
        {
            get => classRoomsText ;
            set
            {
                if (string.Equals (classRoomsText , value , StringComparison.Ordinal)) return ;
                classRoomsText = value ;
                RaisePropertyChanged (() => ClassRoomsText) ;
            }
        }

        private bool showAssignments ;

        public bool ShowAssignments
        {
            get => showAssignments ;
            set
            {
                if (showAssignments == value) return ;
                showAssignments = value ;
                RaisePropertyChanged (() => ShowAssignments) ;
            }
        }

        private string assignmentsText ;

        public string AssignmentsText
        {
            get => assignmentsText ;
            set
            {
                if (string.Equals (assignmentsText , value , StringComparison.Ordinal)) return ;
                assignmentsText = value ;
                RaisePropertyChanged (() => AssignmentsText) ;
            }
        }

        /// <summary>
        /// Smart books label, paired with ShowSmartBooks below.
        /// </summary>
        private string smartBooksText ;

        public string SmartBooksText
        {
            get => smartBooksText ;
            set
            {
                if (string.Equals (smartBooksText , value , StringComparison.Ordinal)) return ;
                smartBooksText = value ;
                RaisePropertyChanged (() => SmartBooksText) ;
            }
        }

        /// <summary>
        /// Stays true while offline if the setting and the DownloadBook permission allow it.
        /// </summary>
        private bool showSmartBooks ;

        public bool ShowSmartBooks
        {
            get => showSmartBooks ;
            set
            {
                if (showSmartBooks == value) return ;
                showSmartBooks = value ;
                RaisePropertyChanged (() => ShowSmartBooks) ;
            }
        }

        /// <summary>
        /// Activation codes label. The matching command navigates with no further checks.
        /// </summary>
        private string activationCodesText ;

        public string ActivationCodesText
        {
            get => activationCodesText ;
            set
            {
                if (string.Equals (activationCodesText , value , StringComparison.Ordinal)) return ;
                activationCodesText = value ;
                RaisePropertyChanged (() => ActivationCodesText) ;
            }
        }

        private bool showActivationCodes ;

        public bool ShowActivationCodes
        {
            get => showActivationCodes ;
            set
            {
                if (showActivationCodes == value) return ;
                showActivationCodes = value ;
                RaisePropertyChanged (() => ShowActivationCodes) ;
            }
        }

        private string videoLessonsText ;

        public string VideoLessonsText
        {
            get => videoLessonsText ;
            set
            {
                if (string.Equals (videoLessonsText , value , StringComparison.Ordinal)) return ;
                videoLessonsText = value ;
                RaisePropertyChanged (() => VideoLessonsText) ;
            }
        }

        private bool showVideoLessons ;

        public bool ShowVideoLessons
        {
            get => showVideoLessons ;
            set
            {
                if (showVideoLessons == value) return ;
                showVideoLessons = value ;
                RaisePropertyChanged (() => ShowVideoLessons) ;
            }
        }

        /// <summary>
        /// Exam reports label, paired with ShowExamReports.
        /// </summary>
        private string examReportsText ;

        public string ExamReportsText
        {
            get => examReportsText ;
            set
            {
                if (string.Equals (examReportsText , value , StringComparison.Ordinal)) return ;
                examReportsText = value ;
                RaisePropertyChanged (() => ExamReportsText) ;
            }
        }

        private bool showExamReports ;

        public bool ShowExamReports
        {
            get => showExamReports ;
            set
            {
                if (showExamReports == value) return ;
                showExamReports = value ;
                RaisePropertyChanged (() => ShowExamReports) ;
            }
        }

        /// <summary>
        /// School reports label, paired with ShowSchoolReports, which is the last pair the handler
        /// assigns.
        /// </summary>
        private string schoolReportsText ;

        public string SchoolReportsText
        {
            get => schoolReportsText ;
            set
            {
                if (string.Equals (schoolReportsText , value , StringComparison.Ordinal)) return ;
                schoolReportsText = value ;
                RaisePropertyChanged (() => SchoolReportsText) ;
            }
        }

        private bool showSchoolReports ;

        public bool ShowSchoolReports
        {
            get => showSchoolReports ;
            set
            {
                // The same guard-then-notify pattern as every other flag: an identical value
                // returns early, and only a real change reaches RaisePropertyChanged.
                if (showSchoolReports == value) return ;
                showSchoolReports = value ;
                RaisePropertyChanged (() => ShowSchoolReports) ;
            }
        }
    }
}
