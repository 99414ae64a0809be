/*
 * Contract for the current user's session: reports authentication state and the user, saves a
 * login result, checks and re-syncs the user, signs out, and closes the application.
 */
using CalreRel.Core.Models.Account;
using System.Threading.Tasks;

namespace CalreRel.Core.AppContext
{
    public interface IWorkContext
    {
        bool CurrentUserIsAuthenticated { get; }
        CurrentUser CurrentUser { get; }
        void SaveCurrentUser(LoginResult loginResult, bool isInternal = true);
        Task CheckUser();
        Task SignOutAsync(bool navigateLoginPage = false);
        void CloseApplication();
        Task ReSyncCurrentUser(bool navigateFirstView = false);
    }
}
