/*
 * Gives view models localized text lookups from the app's resource strings, using a culture
 * captured once when the view model is built, and lets view models that return a result cancel
 * their pending result when their view finishes.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CalreRel.Core.Resources;
using CalreRel.Core.Services;

namespace CalreRel.Core.ViewModels
{
	public abstract partial class BaseViewModel : MvxViewModel
	{
		protected BaseViewModel() : base()
		{
			// The culture is read once here, so T(key) keeps using it even if the app's current
			// culture changes later.
			_cultureInfo = Mvx.IoCProvider.Resolve<ILocalizeService>().GetCurrentCultureInfo();
		}

		protected string T(string key, CultureInfo culture)
		{
			// A missing key falls back to the key itself, so T("Unknown") returns "Unknown" rather
			// than null.
			return AppResources.ResourceManager.GetString(key, culture) ?? key;
		}
		protected string T(string key)
		{
			return AppResources.ResourceManager.GetString(key, _cultureInfo) ?? key;
		}
		protected string T(string key, params object[] args)
		{
			return string.Format(T(key) ?? key, args);
		}
		protected string T(string key, CultureInfo culture, params object[] args)
		{
			return string.Format(T(key, culture) ?? key, args);
		}
	}

	public abstract partial class BaseViewModelResult<TResult> : BaseViewModel, IMvxViewModelResult<TResult>
	{
		public TaskCompletionSource<object> CloseCompletionSource
		{
			get => closeCompletionSource;
			set
			{
				// Setting the same source again raises no change notification.
				if (Equals(this.closeCompletionSource, value)) return;
				this.closeCompletionSource = value;
				RaisePropertyChanged();
			}
		}

		public override void ViewDestroy(bool viewFinishing = true)
		{
			if (viewFinishing)
			{
				// Only a task that is still pending is cancelled, so anyone awaiting the result is
				// released instead of waiting forever.
				if (CloseCompletionSource?.Task.IsCompleted == false && !CloseCompletionSource.Task.IsFaulted)
					CloseCompletionSource?.TrySetCanceled();
			}

			base.ViewDestroy(viewFinishing);
		}
	}
}
