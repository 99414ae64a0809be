/*
 * Manages the signed-in user's session on top of the values stored in Settings. The CurrentUser
 * getter reads the stored user and treats an expired token or a read failure as signed out,
 * starting a sign-out in the background. A login result or a refreshed server copy is saved by
 * marking it authenticated, mirroring its email, title, classes, branches and roles into OneSignal
 * tags, and then storing it with its access token. CheckConnection, ReSyncCurrentUser and
 * SignOutAsync decide between the main, login, class-change and first pages, and SendNotification
 * posts a push to this device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Account;
using CalreRel.Core.ViewModels;
using CalreRel.Core.ViewModels.Main;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Navigation;
using Xamarin.Essentials;

namespace CalreRel.Core.AppContext
{
    public class WorkContext : BaseViewModel, IWorkContext
    {
        public WorkContext(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// This goes through the CurrentUser getter, so reading it can itself start a sign-out when
        /// the stored token has expired.
        /// </summary>
        public bool CurrentUserIsAuthenticated => CurrentUser?.IsAuthenticated ?? false;

        public CurrentUser CurrentUser
        {
            get
            {
                try
                {
                    CurrentUser currentUser = Settings.CurrentUser;
                    if (currentUser == null) return null;
                    // An expired token starts a sign-out with navigation that is not awaited. The
                    // getter returns null at once, so callers see no user even before the
                    // navigation finishes.
                    if (!currentUser.TokenTimeIsUp) return currentUser;
                    _ = SignOutAsync(true);
                    return null;
                }
                catch
                {
                    // Any failure while reading the stored user is handled like an expired
                    // session.
                    _ = SignOutAsync(true);
                    return null;
                }
            }
        }

        /// <summary>
        /// current_user holds the user as JSON, and the token fields come from the same result.
        /// TokenEndTime is local time: with expires_in 3600, a save at 10:00 gives 11:00, which
        /// TokenTimeIsUp is then checked against. If deserializing or saving throws, the user is
        /// signed out and sent to the first page.
        /// </summary>
        public void SaveCurrentUser(LoginResult loginResult, bool isInternal = true)
        {
            try
            {
                var serializer = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                var currentUser = serializer.DeserializeObject<CurrentUser>(loginResult.current_user);
                currentUser.AccessToken = loginResult.access_token;
                currentUser.RefreshToken = loginResult.refresh_token;
                currentUser.TokenEndTime = DateTime.Now.AddSeconds(loginResult.expires_in);
                currentUser.IsInternalUser = isInternal;
                SaveCurrentUser(currentUser);
            }
            catch (Exception)
            {
                _ = SignOutAsync(true);
            }
        }

        private static void SaveCurrentUser(CurrentUser currentUser)
        {
            // The user is flagged authenticated and its tags are sent before it is stored, so
            // CurrentUser returns an authenticated user from here on.
            currentUser.IsAuthenticated = true;
            SyncCurrentUserToOneSignal(currentUser);
            Settings.CurrentUser = currentUser;
            Settings.UserToken = currentUser.AccessToken;
        }

        /// <summary>
        /// The device is linked to the user's Guid, and all existing tags are deleted before new
        /// ones are sent, so tags left by a previous user on this device do not remain. Class,
        /// branch and role tags use a prefix plus the item's name with the value "True". For
        /// example, a role named Admin gives the key OneSignalRoleTag followed by Admin. Exceptions
        /// thrown by these calls are swallowed, so saving the user goes on even when the OneSignal
        /// calls fail.
        /// </summary>
        private static void SyncCurrentUserToOneSignal(CurrentUser user)
        {
            try
            {
                OneSignal.Current.SetExternalUserId(user.Guid.ToString());
                OneSignal.Current.GetTags(tags =>
                {
                    if (tags != null && tags.Any())
                    {
                        OneSignal.Current.DeleteTags(tags.Keys.ToList());
                    }

                    OneSignal.Current.SendTag(OneSignalUserEmailTag, user.Email);
                    OneSignal.Current.SendTag(OneSignalUserTitleTag, user.UserTitle);

                    if (user.UserClasses.Any())
                    {
                        foreach (var userClass in user.UserClasses)
                        {
                            OneSignal.Current.SendTag($"{OneSignalClassTag}{userClass.Name}", "True");
                        }
                    }

                    if (user.UserBranches.Any())
                    {
                        foreach (var userBranch in user.UserBranches)
                        {
                            OneSignal.Current.SendTag($"{OneSignalBranchTag}{userBranch.Name}", "True");
                        }
                    }

                    if (user.UserRoles.Any())
                    {
                        foreach (var userRole in user.UserRoles)
                        {
                            OneSignal.Current.SendTag($"{OneSignalRoleTag}{userRole.Name}", "True");
                        }
                    }
                });
            }
            catch
            {
            }
        }

        public async Task SignOutAsync(bool navigateLoginPage = false)
        {
            try
            {
                // The user and the token are both cleared, so CurrentUser returns null and the
                // token is gone as well.
                Settings.CurrentUser = null;
                Settings.UserToken = null;
                if (navigateLoginPage)
                {
                    await _navigationService.NavigateToFirstPage();
                }
            }
            catch
            {
                // If clearing the settings throws, the first page is shown even when
                // navigateLoginPage is false.
                await _navigationService.NavigateToFirstPage();
            }
        }

        public async Task CheckConnection(bool navigateFirstView = false, bool reSync = false)
        {
            try
            {
                // Only full internet access counts as connected. Limited or local-only access
                // shows the dialog too.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                    {
                        Title = "Bağlantı Problemi",
                        Message = "İnternet Bağlantınız Bulunmamaktadır",
                        OkText = "Tekrar Kontrol Et",
                        CancelText = "Uygulamadan Çık"
                    }))
                    {
                        // Retrying calls this method again with the same arguments, so
                        // navigateFirstView and reSync still apply after the connection comes
                        // back.
                        await CheckConnection(navigateFirstView, reSync);
                    }
                    else
                    {
                        // Choosing the cancel button of the offline dialog ends the process.
                        CloseApplication();
                    }
                }
                else
                {
                    // The resync runs before the navigation, so the authentication check below
                    // sees the refreshed or signed-out user.
                    if (reSync)
                    {
                        await ReSyncCurrentUser();
                    }
                    if (navigateFirstView)
                    {
                        // An authenticated user goes to the main page with false as its parameter,
                        // and anyone else goes to the login page.
                        await (CurrentUserIsAuthenticated ? _navigationService.Navigate<MainViewModel, bool>(false) : _navigationService.Navigate<LoginViewModel>());
                    }
                }
            }
            catch
            {
            }
        }

        public void CloseApplication()
        {
            // Kills the process immediately, with no further shutdown steps run.
            Process.GetCurrentProcess().Kill();
        }

        public async Task ReSyncCurrentUser(bool navigateFirstView = false)
        {
            try
            {
                if (!CurrentUserIsAuthenticated)
                {
                    await Task.FromResult(0);
                }

                // A non-null server copy is checked against the stored user. A missing copy leads
                // to a login with the refresh token instead.
                var accountService = Mvx.IoCProvider.Resolve<IAccountService>();
                var remoteCurrentUser = await accountService.GetCurrentUser();
                if (remoteCurrentUser != null)
                {
                    // The server copy is kept only if it has the same Guid and is authenticated,
                    // active, not deleted and does not require a new login. Any other result signs
                    // the user out.
                    if (remoteCurrentUser.Guid == CurrentUser.Guid && remoteCurrentUser.IsAuthenticated && remoteCurrentUser.IsActive && !remoteCurrentUser.IsDeleted && !remoteCurrentUser.RequireReLogin)
                    {
                        // The tokens and flags held only on the device are copied onto the server
                        // copy, so saving it keeps the current session.
                        remoteCurrentUser.AccessToken = CurrentUser.AccessToken;
                        remoteCurrentUser.RefreshToken = CurrentUser.RefreshToken;
                        remoteCurrentUser.TokenEndTime = CurrentUser.TokenEndTime;
                        remoteCurrentUser.IsInternalUser = CurrentUser.IsInternalUser;
                        if (!remoteCurrentUser.IsAuthenticated) await SignOutAsync(true);
                        SaveCurrentUser(remoteCurrentUser);
                        if (remoteCurrentUser.UserGroups.Any())
                        {
                            if (navigateFirstView) await _navigationService.Navigate<MainViewModel, bool>(true);
                        }
                        else
                        {
                            // A user with no groups is always sent to the class-change page,
                            // whatever navigateFirstView is.
                            await _navigationService.Navigate<ChangeClassViewModel>();
                        }
                    }
                    else
                    {
                        await SignOutAsync(true);
                    }
                }
                else
                {
                    var loginResult = await accountService.DoLoginAsyncWithRefreshToken();
                    // An empty access token from the refresh-token login means the session cannot
                    // be renewed.
                    if (!string.IsNullOrEmpty(loginResult.access_token))
                    {
                        SaveCurrentUser(loginResult);
                        if (CurrentUser.UserGroups.Any())
                        {
                            if (navigateFirstView) await _navigationService.Navigate<MainViewModel, bool>(true);
                        }
                        else
                        {
                            await _navigationService.Navigate<ChangeClassViewModel>();
                        }
                    }
                    else
                    {
                        await SignOutAsync(true);
                    }
                }
            }
            catch
            {
                // Any failure during the resync, including network errors, signs the user out and
                // shows the first page.
                await SignOutAsync(true);
            }
        }

        public async Task SendNotification(string message, string title = null, DateTime? sendDate = null)
        {
            // The notification targets only this device's player id.
            var ids = await OneSignal.Current.IdsAvailableAsync();
            var data = new Dictionary<string, object> {{"include_player_ids", new List<string> {ids.PlayerId}}};
            if (!string.IsNullOrEmpty(title))
            {
                // The same text is sent under both the en and tr language keys, and empty parts
                // are left out of the request.
                data["headings"] = new Dictionary<string, string> {{"en", title}, {"tr", title}};
            }
            if (!string.IsNullOrEmpty(message))
            {
                data["contents"] = new Dictionary<string, string> {{"en", message}, {"tr", message}};
            }
            if (sendDate != null)
            {
                // The time is converted to UTC and formatted with the invariant "U" pattern as the
                // scheduled send time.
                data["send_after"] = sendDate.Value.ToUniversalTime().ToString("U", CultureInfo.InvariantCulture);
            }
            await OneSignal.Current.PostNotificationAsync(data);
        }
    }
}
