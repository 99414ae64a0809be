using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Account;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using MvvmCross;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace CalreRel.Core.AppContext
{
    /// <summary>
    /// Keeps the signed-in user in Settings and checks its token expiry on every read. It refreshes
    /// that user from the account service and mirrors it to OneSignal as an external user id plus
    /// tags.
    /// </summary>
    public class WorkContext : BaseViewModel, IWorkContext
    {
        public WorkContext(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Goes through the CurrentUser getter, so a missing or expired stored user yields false
        /// instead of throwing.
        /// </summary>
        public bool CurrentUserIsAuthenticated => CurrentUser?.IsAuthenticated ?? false;
        public CurrentUser CurrentUser
        {
            // Each read goes back to Settings. When TokenTimeIsUp is true, a sign-out with
            // navigation to the first page is started and null is returned. Any exception while
            // reading also signs out and is logged.
            get
            {
                try
                {
                    var user = Settings.CurrentUser;
                    if (user == null) return null;
                    if (user.TokenTimeIsUp == false) return user;
                    else SignOutAsync(true);
                    return null;
                }
                catch (Exception ex)
                {
                    SignOutAsync(true);
                    Logs.Log(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds a CurrentUser from a login response, where current_user carries the user as JSON
        /// and the tokens and lifetime sit in separate fields. JSON that deserializes to null, or
        /// any exception, signs out and returns to the first page.
        /// </summary>
        public async void SaveCurrentUser(LoginResult loginResult, bool isInternal = true)
        {
            try
            {
                var currentUser = JsonConvert.DeserializeObject<CurrentUser>(loginResult.current_user);
                if (currentUser == null)
                {
                    await SignOutAsync(true);
                    return;
                }

                currentUser.AccessToken = loginResult.access_token;
                currentUser.RefreshToken = loginResult.refresh_token;
                // expires_in counts seconds from now. For example, 3600 received at 10:00 local
                // time gives a TokenEndTime of 11:00, the value the expiry checks compare against.
                currentUser.TokenEndTime = DateTime.Now.AddSeconds(loginResult.expires_in);
                currentUser.IsInternalUser = isInternal;
                // Resolves to the private static overload taking a CurrentUser, not to this method
                // again.
                SaveCurrentUser(currentUser);
            }
            catch (Exception ex)
            {
                await SignOutAsync(true);
                Logs.Log(ex);
            }
        }

        /// <summary>
        /// Sets IsAuthenticated before the user is stored, so CurrentUserIsAuthenticated is true on
        /// later reads. OneSignal is synced before Settings are written. The access token is also
        /// kept on its own in UserToken.
        /// </summary>
        private static void SaveCurrentUser(CurrentUser currentUser)
        {
            try
            {
                currentUser.IsAuthenticated = true;
                SyncCurrentUserToOneSignal(currentUser);
                Settings.CurrentUser = currentUser;
                Settings.UserToken = currentUser.AccessToken;
            }
            catch (Exception ex)
            {
                Logs.Log(ex);
            }
        }

        /// <summary>
        /// The external user id is the user's Guid. Inside the GetTags callback, every existing tag
        /// key is deleted first and fresh tags are sent after. This stops tags from an earlier user
        /// or a dropped membership from lingering.
        /// </summary>
        private static void SyncCurrentUserToOneSignal(CurrentUser user)
        {
            try
            {
                OneSignal.Current.SetExternalUserId(user.Guid.ToString());
                OneSignal.Current.GetTags(tags =>
                {
                    if (tags != null && tags.Any()) OneSignal.Current.DeleteTags(tags.Keys.ToList());
                    OneSignal.Current.SendTag(OneSignalUserEmailTag, user.Email);
                    OneSignal.Current.SendTag(OneSignalUserTitleTag, user.UserTitle);
                    if (user.UserClasses.Any())
                    {
                        foreach (var userClass in user.UserClasses)
                        {
                            // Each tag key is the prefix plus the class name, with the value
                            // "True". For example, a class named A gives the key OneSignalClassTag
                            // + "A". Branches and roles follow the same pattern with their own
                            // prefixes.
                            OneSignal.Current.SendTag(OneSignalClassTag + userClass.Name, "True");
                        }
                    }

                    if (user.UserBranches.Any())
                    {
                        foreach (var branch in user.UserBranches)
                        {
                            OneSignal.Current.SendTag(OneSignalBranchTag + branch.Name, "True");
                        }
                    }

                    if (user.UserRoles.Any())
                    {
                        foreach (var role in user.UserRoles)
                        {
                            OneSignal.Current.SendTag(OneSignalRoleTag + role.Name, "True");
                        }
                    }
                });
            }
            catch (Exception e)
            {
                Logs.Log(e);
            }
        }

        /// <summary>
        /// Undoes the sync by setting an empty external id and deleting every tag the device
        /// currently holds.
        /// </summary>
        private static void ClearOneSignalData()
        {
            OneSignal.Current.SetExternalUserId("");
            OneSignal.Current.GetTags(tags =>
            {
                if (tags != null && tags.Any()) OneSignal.Current.DeleteTags(tags.Keys.ToList());
            });
        }

        public async Task SignOutAsync(bool navigateLoginPage = false)
        {
            try
            {
                // Settings are cleared before any navigation, so code reading CurrentUser during
                // the transition already sees null.
                Settings.CurrentUser = null;
                Settings.UserToken = null;
                ClearOneSignalData();
                if (navigateLoginPage) await _navigationService.NavigateToFirstPage();
            }
            catch (Exception ex)
            {
                // On failure, navigation to the first page happens whatever navigateLoginPage was,
                // so the user still leaves the signed-in views.
                await _navigationService.NavigateToFirstPage();
                Logs.Log(ex);
            }
        }

        /// <summary>
        /// No stored user, or an expired token, signs out to the first page. A still-valid user is
        /// refreshed from the server only when Connectivity reports internet access; offline, the
        /// cached user stays as it is.
        /// </summary>
        public async Task CheckUser()
        {
            try
            {
                if (CurrentUser != null)
                {
                    if (CurrentUser.TokenTimeIsUp)
                    {
                        await SignOutAsync(true);
                    }
                    else
                    {
                        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        {
                            await ReSyncCurrentUser();
                        }
                    }
                }
                else
                {
                    await SignOutAsync(true);
                }
            }
            catch (Exception ex)
            {
                Logs.Log(ex);
            }
        }

        /// <summary>
        /// Ends the process at once through Process.Kill, without signing out or saving anything.
        /// </summary>
        public void CloseApplication() => Process.GetCurrentProcess().Kill();

        public async Task ReSyncCurrentUser(bool navigateFirstView = false)
        {
            try
            {
                // Returns early unless a stored, unexpired, authenticated user exists, so the
                // comparisons below always have a CurrentUser to read.
                if (!CurrentUserIsAuthenticated)
                {
                    return;
                }

                // Resolved from the MvvmCross container at call time rather than taken through the
                // constructor.
                var accountService = Mvx.IoCProvider.Resolve<IAccountService>();
                var user = await accountService.GetCurrentUser();
                if (user != null)
                {
                    try
                    {
                        // The server copy replaces the stored one only when it has the same Guid
                        // and is authenticated, active, not deleted and not flagged for re-login.
                        // Any other result signs out. The tokens, expiry and internal flag are
                        // copied from the stored user, so the saved record keeps the current
                        // session.
                        if (user.Guid == CurrentUser.Guid && user.IsAuthenticated && user.IsActive &&
                            user.IsDeleted == false && user.RequireReLogin == false)
                        {
                            user.AccessToken = CurrentUser.AccessToken;
                            user.RefreshToken = CurrentUser.RefreshToken;
                            user.TokenEndTime = CurrentUser.TokenEndTime;
                            user.IsInternalUser = CurrentUser.IsInternalUser;
                            if (user.IsAuthenticated == false)
                            {
                                await SignOutAsync(true);
                                return;
                            }

                            SaveCurrentUser(user);
                        }
                        else
                        {
                            await SignOutAsync(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        await SignOutAsync(true);
                        Logs.Log(ex);
                    }
                }
                else
                {
                    // When the server returns no user, a login with the refresh token is tried
                    // instead. A result with an access_token goes through the LoginResult
                    // overload, which rebuilds and saves the user. An empty token or an exception
                    // signs out.
                    try
                    {
                        var result = await accountService.DoLoginAsyncWithRefreshToken();
                        if (result != null && !string.IsNullOrEmpty(result.access_token))
                        {
                            SaveCurrentUser(result);
                        }
                        else
                        {
                            await SignOutAsync(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        await SignOutAsync(true);
                        Logs.Log(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                await SignOutAsync(true);
                Logs.Log(ex);
            }
        }
    }
}
