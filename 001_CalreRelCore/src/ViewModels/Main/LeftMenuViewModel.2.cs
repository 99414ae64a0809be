/*
 * Backs the side menu: it exposes the signed-in user's display name, avatar and app version,
 * commands that each open one screen, and a label and visibility flag per menu item. The labels
 * and flags keep their defaults (null and false) until a "settingsupdated" message arrives through
 * MessagingCenter and copies them from Settings. Each setter raises a change notification only
 * when the value actually differs. Sign-out asks for confirmation, then runs as a notify task that
 * signs out through the work context, returns to the first page and shows a toast.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using CalreRel.Core.Helpers;
using CalreRel.Core.Messenger;
using CalreRel.Core.ViewModels.About;
using CalreRel.Core.ViewModels.Account;
using CalreRel.Core.ViewModels.Books;
using CalreRel.Core.ViewModels.CalculateScore;
using CalreRel.Core.ViewModels.Contact;
using CalreRel.Core.ViewModels.Events;
using CalreRel.Core.ViewModels.Home;
using CalreRel.Core.ViewModels.OnlineExam;
using CalreRel.Core.ViewModels.Solution;
using CalreRel.Core.ViewModels.UserStatistics;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Main
{
    public class LeftMenuViewModel : BaseViewModel
    {
        /// <summary>
        /// Stores the navigation service and work context, which the commands and user properties
        /// below read, and registers this instance as a subscriber so later settings changes reach
        /// the bound menu.
        /// </summary>
        public LeftMenuViewModel(IMvxNavigationService navigationService, IWorkContext workContext)
        {
            _navigationService = navigationService;
            _workContext = workContext;
            // The message payload is ignored and every value is re-read from Settings.
            // StatisticsText gets a label here but no visibility flag, so it has no matching Show
            // property in this class.
            MessagingCenter.Subscribe<BoolMessage>(this, "settingsupdated", sender => {
                ShowBooks = Settings.ShowBooks;
                BooksText = Settings.BooksText;
                SolutionsText = Settings.SolutionsText;
                ShowSolutions = Settings.ShowSolutions;
                OnlineExamsText = Settings.OnlineExamsText;
                ShowOnlineExams = Settings.ShowOnlineExams;
                AppEventText = Settings.AppEventText;
                ShowAppEvents = Settings.ShowAppEvents;
                StatisticsText = Settings.StatisticsText;
                CalculatePointText = Settings.CalculatePointText;
                ShowCalculatePoint = Settings.ShowCalculatePoint;
                ContactText = Settings.ContactText;
                ShowContact = Settings.ShowContact;
                SignOutText = Settings.SignOutText;
            });
            
        }

        /// <summary>
        /// Prefixes the platform-reported version string with "v:".
        /// </summary>
        public string AppVersion => $"v:{AppInfo.VersionString}";

        /// <summary>
        /// Falls back to first and last name joined by a space when the user has no title. Because
        /// every access is null-conditional, a missing work context or user yields a single space
        /// instead of throwing.
        /// </summary>
        public string UserTitle
        {
            get
            {
                if (string.IsNullOrEmpty(_workContext?.CurrentUser?.UserTitle))
                {
                    return $"{_workContext?.CurrentUser?.FirstName} {_workContext?.CurrentUser?.LastName}";
                }

                return _workContext?.CurrentUser?.UserTitle;
            }
        }
        public string Avatar => _workContext?.CurrentUser?.AvatarStr;

        /// <summary>
        /// True only when the avatar string is non-empty and is not the exact literal below, so
        /// that literal counts as no avatar.
        /// </summary>
        public bool HasAvatar => !string.IsNullOrEmpty(Avatar) && Avatar != "בּ";

        /// <summary>
        /// Each command property builds a new Command on every read, so the view keeps whichever
        /// instance it bound to. The async lambdas are awaited inside the command, not by the
        /// caller.
        /// </summary>
        public ICommand ShowRootTabViewModelCommand => new Command(async () =>
        {
            await _navigationService.Navigate<HomeViewModel>();
        });

        public ICommand ShowSolutionsViewModelCommand => new Command(async () =>
        {
            await _navigationService.Navigate<SolutionListViewModel>();
        });

        public ICommand ShowContactViewModelCommand => new Command(async () =>
        {
            await _navigationService.Navigate<ContactViewModel>();
        });

        public ICommand ShowBookViewModelCommand => new Command(async () =>
        {
            await _navigationService.Navigate<BookListViewModel>();
        });

        public ICommand ShowTryingExamCategoryViewModelCommand => new Command(async () =>
        {
            await _navigationService.Navigate<ExamsViewModel>();
        });

        /// <summary>
        /// Uses the first-page navigation shared with sign-out, not a typed view model.
        /// </summary>
        public ICommand ShowLoginViewModelCommand => new Command(async () =>
        {
           await _navigationService.NavigateToFirstPage();
        });

        public ICommand ShowProfileViewModelCommand => new Command(async () =>
        {
            await _navigationService.Navigate<ProfileViewModel>();
        });

        /// <summary>
        /// DateTime.Now is evaluated when the command runs, so the events screen opens on the
        /// moment of the tap, not the moment of binding.
        /// </summary>
        public ICommand ShowEventsListViewModelCommand => new Command(async () =>
        {
            await _navigationService.Navigate<EventsViewModel, DateTime>(DateTime.Now);
        });

        public ICommand CalculateScoreViewModelCommand => new Command(async () =>
        {
            await _navigationService.Navigate<CalculateScoreViewModel>();
        });

        public ICommand ShowUserStatisticsViewModelCommand => new Command(async () =>
        {
            await _navigationService.Navigate<UserStatisticsViewModel>();
        });

        /// <summary>
        /// Does nothing for non-admin users. Unlike the user properties above, this dereferences
        /// _workContext and CurrentUser without null checks.
        /// </summary>
        public ICommand AboutCommand => new Command(async () =>
        {
            if (_workContext.CurrentUser.IsAdmin)
            {
                await _navigationService.Navigate<AboutViewModel>();
            }
        });



        /// <summary>
        /// Backing field for SignOutUserTask; it is replaced on each confirmed sign-out.
        /// </summary>
        private MvxNotifyTask _confirmExitAppTask;

        /// <summary>
        /// Exposes the running sign-out as an MvxNotifyTask, so a view can bind to its completion
        /// or fault state. Only this class can assign it.
        /// </summary>
        public MvxNotifyTask SignOutUserTask
        {
            get => _confirmExitAppTask;
            private set
            {
                if (Equals(_confirmExitAppTask, value))
                {
                    return;
                }

                _confirmExitAppTask = value;
                RaisePropertyChanged(() => SignOutUserTask);
            }
        }
        /// <summary>
        /// If the user cancels the dialog, nothing is signed out and no task is created.
        /// </summary>
        public ICommand SignOutCommand => new Command(async () =>
        {
            bool result = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
            {
                Message = T("leftmenupagemodel_confirm_areyousuretosignout"),
                OkText = T("common_yes"),
                CancelText = T("common_cancel")
            });
            if (result)
            {
                // MvxNotifyTask.Create starts SignOut at once and records its result. The setter
                // has already raised the change, so the next line raises SignOutUserTask a second
                // time.
                SignOutUserTask = MvxNotifyTask.Create(SignOut);
                await RaisePropertyChanged(() => SignOutUserTask); //Notify
            }
        });

        /// <summary>
        /// The order matters: the session is ended first, then the app returns to the first page,
        /// and the toast appears only once both awaits have finished. If either await throws, the
        /// later steps do not run.
        /// </summary>
        private async Task SignOut()
        {
            await _workContext.SignOutAsync(false);
            await _navigationService.NavigateToFirstPage();
            UserDialogs.Instance.Toast(T("common_signoutsuccessfull"));
        }

        /// <summary>
        /// The text properties from here down share one pattern: ordinal comparison, with no
        /// culture or case folding. This avoids a notification when Settings supplies the same
        /// string again.
        /// </summary>
        private string _booksText;
        public string BooksText
        {
            get => _booksText;
            set
            {
                if (string.Equals(_booksText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _booksText = value;
                RaisePropertyChanged(() => BooksText);
            }
        }

        private bool _showBooks;
        /// <summary>
        /// Flags from here down skip the notification when the value is unchanged, so a repeated
        /// settings message does not rebind the menu.
        /// </summary>
        public bool ShowBooks
        {
            get => _showBooks;
            set
            {
                if (_showBooks == value)
                {
                    return;
                }

                _showBooks = value;
                RaisePropertyChanged(() => ShowBooks);
            }
        }

        private string _solutionsText;
        public string SolutionsText
        {
            get => _solutionsText;
            set
            {
                if (string.Equals(_solutionsText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _solutionsText = value;
                RaisePropertyChanged(() => SolutionsText);
            }
        }

        private bool _showSolutions;
        public bool ShowSolutions
        {
            get => _showSolutions;
            set
            {
                if (_showSolutions == value)
                {
                    return;
                }

                _showSolutions = value;
                RaisePropertyChanged(() => ShowSolutions);
            }
        }

        private string _onlineExamsText;
        public string OnlineExamsText
        {
            get => _onlineExamsText;
            set
            {
                if (string.Equals(_onlineExamsText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _onlineExamsText = value;
                RaisePropertyChanged(() => OnlineExamsText);
            }
        }

        private bool _showOnlineExams;
        public bool ShowOnlineExams
        {
            get => _showOnlineExams;
            set
            {
                if (_showOnlineExams == value)
                {
                    return;
                }

                _showOnlineExams = value;
                RaisePropertyChanged(() => ShowOnlineExams);
            }
        }

        private string _appEventText;
        public string AppEventText
        {
            get => _appEventText;
            set
            {
                if (string.Equals(_appEventText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _appEventText = value;
                RaisePropertyChanged(() => AppEventText);
            }
        }

        private bool _showAppEvents;
        public bool ShowAppEvents
        {
            get => _showAppEvents;
            set
            {
                if (_showAppEvents == value)
                {
                    return;
                }

                _showAppEvents = value;
                RaisePropertyChanged(() => ShowAppEvents);
            }
        }

        /// <summary>
        /// Label for the statistics item, which ShowUserStatisticsViewModelCommand opens. It has no
        /// visibility flag, so it depends only on the text.
        /// </summary>
        private string _statisticsText;
        public string StatisticsText
        {
            get => _statisticsText;
            set
            {
                if (string.Equals(_statisticsText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _statisticsText = value;
                RaisePropertyChanged(() => StatisticsText);
            }
        }

        /// <summary>
        /// Label for the score-calculation item, opened by CalculateScoreViewModelCommand.
        /// </summary>
        private string _calculatePointText;
        public string CalculatePointText
        {
            get => _calculatePointText;
            set
            {
                if (string.Equals(_calculatePointText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _calculatePointText = value;
                RaisePropertyChanged(() => CalculatePointText);
            }
        }

        private bool _showCalculatePoint;
        public bool ShowCalculatePoint
        {
            get => _showCalculatePoint;
            set
            {
                if (_showCalculatePoint == value)
                {
                    return;
                }

                _showCalculatePoint = value;
                RaisePropertyChanged(() => ShowCalculatePoint);
            }
        }

        /// <summary>
        /// Label for the contact item. ShowContact below controls whether the item is shown.
        /// </summary>
        private string _contactText;
        public string ContactText
        {
            get => _contactText;
            set
            {
                if (string.Equals(_contactText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _contactText = value;
                RaisePropertyChanged(() => ContactText);
            }
        }

        private bool _showContact;
        public bool ShowContact
        {
            get => _showContact;
            set
            {
                if (_showContact == value)
                {
                    return;
                }

                _showContact = value;
                RaisePropertyChanged(() => ShowContact);
            }
        }

        /// <summary>
        /// Label for the sign-out item, which is wired to SignOutCommand. It has no visibility flag
        /// in this class.
        /// </summary>
        private string _signOutText;
        public string SignOutText
        {
            get => _signOutText;
            set
            {
                if (string.Equals(_signOutText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _signOutText = value;
                RaisePropertyChanged(() => SignOutText);
            }
        }



    }
}
