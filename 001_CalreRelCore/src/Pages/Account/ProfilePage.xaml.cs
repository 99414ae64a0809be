/*
 * Xamarin.Forms page bound to ProfileViewModel, with its XAML compiled ahead of time and MvvmCross
 * presentation keeping it in navigation history.
 */
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvvmCross.Forms.Presenters.Attributes.MvxContentPagePresentation(NoHistory = false)]
	public partial class ProfilePage : MvvmCross.Forms.Views.MvxContentPage<CalreRel.Core.ViewModels.Account.ProfileViewModel>
	{
		public ProfilePage ()
		{
			// Builds the controls declared in the page's XAML, so it must run before any of them
			// are used.
			InitializeComponent ();
		}
	}
}
