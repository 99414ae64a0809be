/*
 * Gives view models localized text. The current culture is fetched once from the localize service
 * at construction. Resource lookups fall back to the key itself when no string exists, and
 * overloads pass the result to string.Format. The class also holds the shared navigation and
 * work-context services and the OneSignal tag name constants.
 */
using CalreRel.Core.Resources;
using System.Globalization;
using CalreRel.Core.Services.Interfaces;
using MvvmCross;
using MvvmCross.Navigation;
using CalreRel.Core.AppContext;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels
{
    public abstract partial class BaseViewModel : MvxViewModel
    {
        private readonly CultureInfo _cultureInfo;

        // Set by the constructors of the view models (and WorkContext) that take these services.
        protected IMvxNavigationService _navigationService;
        protected IWorkContext _workContext;

        // OneSignal tag names: e-mail and title as values, one "True" tag per class, branch and role.
        protected const string OneSignalUserEmailTag = "user_email";
        protected const string OneSignalUserTitleTag = "user_title";
        protected const string OneSignalClassTag = "class_";
        protected const string OneSignalBranchTag = "branch_";
        protected const string OneSignalRoleTag = "role_";

        protected BaseViewModel()
        {
            // The culture is resolved once per instance, so T(key) keeps using the culture that
            // was current at construction. ILocalizeService must be registered before any view
            // model is built.
            _cultureInfo =
                Mvx.IoCProvider.Resolve<ILocalizeService>().GetCurrentCultureInfo();
        }

        protected string T(string key, CultureInfo culture) =>
            AppResources.ResourceManager.GetString(key, culture) ?? key;

        protected string T(string key) =>
            AppResources.ResourceManager.GetString(key, _cultureInfo) ?? key;

        /// <summary>
        /// Looks up with the stored culture and then formats: a resource "Hello {0}" with the
        /// argument "Ann" gives "Hello Ann". A missing key is itself used as the format string.
        /// </summary>
        protected string T(string key, params object[] args) =>
            string.Format(T(key) ?? key, args);
        
        protected string T(string key, CultureInfo culture, params object[] args) =>
            string.Format(T(key, culture) ?? key, args);
    }
}
