/*
 * Keeps the signed-in user's session in Settings. It builds a user from a login result and saves
 * it, reads it back with an expiry check, clears it on sign-out and refreshes it from the account
 * service. Saving a user also sends its Guid and some of its fields to OneSignal as an external id
 * and tags. Navigation goes through the injected navigation service, and most failures end in a
 * sign-out that returns to the first page. CheckConnection can show a no-internet action sheet and
 * can then resync the user and route to the main or login view.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using CalreRel.Core.Resources.Texts;
using CalreRel.Core.ViewModels;
using CalreRel.Core.ViewModels.Account;
using CalreRel.Core.ViewModels.Main;
using CalreRel.Core.Helpers;
using MvvmCross;
using MvvmCross.Navigation;
using Acr.UserDialogs;
using CalreRel.Core.ViewModels.ChapterViewModels;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using CalreRel.Core.Enums;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Services;
using MvvmCross.Base;

namespace CalreRel.Core.AppContext
{
    public class WorkContext : BaseViewModel, IWorkContext
    {
        public WorkContext(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// False when no user is stored or when the stored token has expired, because the
        /// CurrentUser getter returns null in both cases.
        /// </summary>
        public bool CurrentUserIsAuthenticated => this.CurrentUser?.IsAuthenticated ?? false;

        public CurrentUser CurrentUser
        {
            get
            {
                try
                {
                    // Each read goes back to Settings, so code that reads CurrentUser several
                    // times makes a separate read and expiry check each time.
                    var currentUser = Settings.CurrentUser;
                    if (currentUser == null) return null;
                    // An expired token is sent into the catch block, so it is handled like any
                    // other failure.
                    if (currentUser.TokenTimeIsUp) throw new Exception();
                    return currentUser;
                }
                catch (Exception e)
                {
                    // The sign-out task is discarded, not awaited. The getter returns null at once
                    // while clearing and navigation run on their own, so reading this property can
                    // start navigation.
                    _ = SignOutAsync(navigateLoginPage: true);
                    return null;
                }
            }
        }

        public void SaveCurrentUser(LoginResult loginResult, bool isInternal = true)
        {
            try
            {
                var currentUser =
                    Mvx.IoCProvider.Resolve<IMvxJsonConverter>().DeserializeObject<CurrentUser>(loginResult
                        .current_user);
                currentUser.AccessToken = loginResult.access_token;
                currentUser.RefreshToken = loginResult.refresh_token;
                // Expiry is stored as local clock time at the moment of saving; for example,
                // expires_in of 3600 gives an end time one hour after this call.
                currentUser.TokenEndTime = DateTime.Now.AddSeconds(loginResult.expires_in);
                currentUser.IsInternalUser = isInternal;
                // If anything here fails, such as a current_user payload that does not
                // deserialize, the user is signed out instead of a partial user being saved.
                SaveCurrentUser(currentUser);
            }
            catch (Exception e)
            {
                _ = SignOutAsync(navigateLoginPage: true);
            }
        }

        private void SaveCurrentUser(CurrentUser currentUser)
        {
            // Setting this flag is what makes CurrentUserIsAuthenticated true afterwards. The
            // OneSignal sync runs before the Settings writes.
            currentUser.IsAuthenticated = true;
            SyncCurrentUserToOneSignal(currentUser);
            Settings.CurrentUser = currentUser;
            Settings.UserToken = currentUser.AccessToken;
        }

        private void SyncCurrentUserToOneSignal(CurrentUser user)
        {
            // The external id is sent on every save. The tags below are checked only when the user
            // has at least one class.
            OneSignal.Current.SetExternalUserId(user.Guid.ToString());

            if (user.UserClasses.Any())
            {
                var jsonConvert = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                string userClasses = jsonConvert.SerializeObject(user.UserClasses);
                try
                {
                    // Tags are compared inside the callback against what OneSignal reports, so the
                    // tag sends happen when that callback runs.
                    OneSignal.Current.GetTags(tags =>
                    {
                        AddOrUpdateOnesignalTag(tags, OneSignalGroupTag, userClasses);
                        AddOrUpdateOnesignalTag(tags, OneSignalUserEmailTag, user.Email);
                        AddOrUpdateOnesignalTag(tags, OneSignalUserTitleTag, user.UserTitle);
                    });
                }
                catch (Exception exception)
                {
                    // ignored
                }
            }
        }

        private static void AddOrUpdateOnesignalTag(System.Collections.Generic.IReadOnlyDictionary<string, object> tags, string key, string value)
        {
            try
            {
                // Values are compared as strings. If the tag already holds the same value, nothing
                // is sent; otherwise the old tag is deleted and the new value is sent. A null tag
                // collection is treated as having no existing tags.
                if (tags != null && tags.TryGetValue(key, out object userClass))
                {
                    if (userClass.ToString() == value)
                    {
                        return;
                    }
                    OneSignal.Current.DeleteTag(key);
                    OneSignal.Current.SendTag(key, value);
                }
                else
                {
                    OneSignal.Current.SendTag(key, value);
                }
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        public async Task SignOutAsync(bool navigateLoginPage = false)
        {
            try
            {
                // Both the user object and the separate token setting are cleared, so CurrentUser
                // reads as null from here on.
                Settings.CurrentUser = null;
                Settings.UserToken = null;
                if (navigateLoginPage)
                {
                    await _navigationService.NavigateToFirstPage();
                }
            }
            catch (Exception ex)
            {
                // If clearing fails, the first page is shown whatever navigateLoginPage says.
                await _navigationService.NavigateToFirstPage();
            }
        }

        public async Task CheckConnection(bool navigateFirstView = false, bool reSync = false)
        {
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    // The sheet offers recheck and close to every user, and an extra continue
                    // option to admin users only.
                    var option =
                        new ActionSheetConfig()
                            .SetTitle(T("common_noconnection"));
                        if (CurrentUser != null)
                        {
                            if (CurrentUser.IsAdmin)
                            {
                                option.Add("Devam Et", async () =>
                                {
                                    await UserDialogs.Instance.AlertAsync("İnternet bağlantısı olmadan devam ediyorsunuz!");
                                });
                            }
                        }

                        // Rechecking calls this method with default arguments, so that call
                        // neither resyncs nor navigates.
                        option.Add(T("common_recontrol"), async () => await CheckConnection())
                            .Add(T("common_closeapp"), () => CloseApplication());
                    // The sheet is shown without waiting for a choice, so the resync and
                    // navigation steps below still run while it is open.
                    Settings.ConnectionMessage = UserDialogs.Instance.ActionSheet(option);
                }

                if (reSync)
                {
                    await ReSyncCurrentUser();
                }

                if (navigateFirstView)
                {
                    // Goes to the main view when the user is authenticated and to login otherwise.
                    await (CurrentUserIsAuthenticated
                        ? _navigationService.Navigate<MainViewModel, bool>(false)
                        : _navigationService.Navigate<LoginViewModel>());
                }

                await Task.CompletedTask;
            }
            catch (Exception e)
            {
                await Task.CompletedTask;
            }
        }

        public void CloseApplication()
        {
            // Ends the process at once, with no sign-out or saving of state.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        public async Task ReSyncCurrentUser(bool navigateFirstView = false)
        {
            try
            {
                // With no authenticated stored user there is nothing to refresh, and no navigation
                // happens.
                if (!CurrentUserIsAuthenticated)
                    return;

                var accountService = Mvx.IoCProvider.Resolve<IAccountService>();
                var remoteCurrentUser = await accountService.GetCurrentUser();

                if (remoteCurrentUser != null)
                {
                    // The server copy is accepted only when its Guid matches the stored user and
                    // it is authenticated, active, not deleted and not flagged for re-login. Any
                    // other result signs the user out.
                    if (remoteCurrentUser.Guid == CurrentUser.Guid && remoteCurrentUser.IsAuthenticated && remoteCurrentUser.IsActive &&
                        !remoteCurrentUser.IsDeleted && !remoteCurrentUser.RequireReLogin)
                    {
                        // Token data is copied from the stored user so that saving the server copy
                        // keeps the current session.
                        remoteCurrentUser.AccessToken = CurrentUser.AccessToken;
                        remoteCurrentUser.RefreshToken = CurrentUser.RefreshToken;
                        remoteCurrentUser.TokenEndTime = CurrentUser.TokenEndTime;
                        remoteCurrentUser.IsInternalUser = CurrentUser.IsInternalUser;
                        if (!remoteCurrentUser.IsAuthenticated)
                            await SignOutAsync(navigateLoginPage: true);

                        SaveCurrentUser(remoteCurrentUser);
                        // A user with no groups goes to ChangeClassViewModel even when
                        // navigateFirstView is false. A user with groups gets the main view only
                        // when navigateFirstView is true.
                        if (remoteCurrentUser.UserGroups.Any())
                        {
                            if (navigateFirstView)
                                await _navigationService.Navigate<MainViewModel, bool>(true);
                        }
                        else
                        {
                            await _navigationService.Navigate<ChangeClassViewModel>();
                        }
                    }
                    else
                    {
                        await SignOutAsync(navigateLoginPage: true);
                    }
                }
                else
                {
                    // When the server returns no user, a refresh-token login is tried; an empty
                    // access token from it signs the user out.
                    var logInResult = await accountService.DoLoginAsyncWithRefreshToken();
                    if (!string.IsNullOrEmpty(logInResult.access_token))
                    {
                        SaveCurrentUser(logInResult);
                        if (CurrentUser.UserGroups.Any())
                        {
                            if (navigateFirstView)
                                await _navigationService.Navigate<MainViewModel, bool>(true);
                        }
                        else
                        {
                            await _navigationService.Navigate<ChangeClassViewModel>();
                        }
                    }
                    else
                    {
                        await SignOutAsync(navigateLoginPage: true);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from the account service, ends in a sign-out to the
                // first page.
                await SignOutAsync(navigateLoginPage: true);
            }
        }
    }
}
