/*
 * Code-behind for a compiled XAML page that MvvmCross binds to BatchScanResultsViewModel.
 */
using CalreRel.Core.ViewModels.BatchScan;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BatchScanResultsPage : MvxContentPage<BatchScanResultsViewModel>
	{
		public BatchScanResultsPage()
		{
			// Loads the XAML-declared controls; named elements are null until this runs.
			InitializeComponent();
		}
	}
}
