/*
 * Page bound to HomeViewModel, which MvvmCross presents as the master-detail detail pane, wrapped
 * in a navigation page.
 */
using CalreRel.Core.ViewModels.Home;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Home
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true, Icon = "logo")]
	public partial class HomePage : MvxContentPage<HomeViewModel>
	{
		public HomePage ()
		{
			// Builds the controls declared in the page's XAML; they exist only after this call.
			InitializeComponent ();
		}
	}
}
