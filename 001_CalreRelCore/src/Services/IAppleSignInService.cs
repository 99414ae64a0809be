/*
 * Apple sign-in contract that starts sign-in and handles the returning callback URL.
 */
using CalreRel.Core.AppleSignIn;
using System.Threading.Tasks;

namespace CalreRel.Core.Services
{
    public interface IAppleSignInService
    {
        bool Callback(string url);
        Task<AppleAccount> SignInAsync();
    }
}
