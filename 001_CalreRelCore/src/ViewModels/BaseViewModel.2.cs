using CalreRel.Core.Resources;
using System.Globalization;
using CalreRel.Core.Services.Interfaces;
using MvvmCross;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels
{
    public abstract partial class BaseViewModel : MvxViewModel
    {
        protected BaseViewModel()
        {
            // The culture is read once per instance, so a language change reaches only view models
            // built after it.
            _cultureInfo =
                Mvx.IoCProvider.Resolve<ILocalizeService>().GetCurrentCultureInfo();
        }

        /// <summary>
        /// A missing resource yields the key itself, so callers never receive null.
        /// </summary>
        protected string T(string key, CultureInfo culture) =>
            AppResources.ResourceManager.GetString(key, culture) ?? key;

        protected string T(string key) =>
            AppResources.ResourceManager.GetString(key, _cultureInfo) ?? key;

        /// <summary>
        /// The key fallback also serves as the format string, so braces in an untranslated key
        /// still go through string.Format.
        /// </summary>
        protected string T(string key, params object[] args) =>
            string.Format(T(key) ?? key, args);
        
        protected string T(string key, CultureInfo culture, params object[] args) =>
            string.Format(T(key, culture) ?? key, args);
    }
}
