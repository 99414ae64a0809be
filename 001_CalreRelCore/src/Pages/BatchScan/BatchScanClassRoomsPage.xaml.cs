/*
 * Page shell that MvvmCross shows for BatchScanClassRoomsViewModel, inside a navigation page and
 * kept in back history.
 */
using CalreRel.Core.ViewModels.BatchScan;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan {
	[MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BatchScanClassRoomsPage : MvxContentPage<BatchScanClassRoomsViewModel> {
		public BatchScanClassRoomsPage() {
			// Builds the compiled XAML layout, so it must run before anything else.
			InitializeComponent();
		}
	}
}
