/*
 * Defines an MvvmCross page for BatchScanUsersViewModel, shown inside a navigation page that keeps
 * back history, with its XAML compiled ahead of time.
 */
using CalreRel.Core.ViewModels.BatchScan;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan
{
	[MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BatchScanUsersPage : MvxContentPage<BatchScanUsersViewModel>
	{
		public BatchScanUsersPage()
		{
			// Builds the controls declared in the page's XAML, so it must run before any of them
			// are used.
			InitializeComponent();
		}
	}
}
