/*
 * A compiled XAML page typed to EditProfileViewModel, which the MvvmCross Forms presenter shows
 * modally.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CalreRel.Core.ViewModels.Account;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Account
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxModalPresentation()]
	public partial class EditProfilePage : MvxContentPage<EditProfileViewModel>
	{
		public EditProfilePage()
		{
			// Builds the controls declared in the paired XAML before any bindings can use them.
			InitializeComponent();
		}
	}
}
