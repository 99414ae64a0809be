/*
 * Code-behind for an MvvmCross page bound to BatchScanControlViewModel, presented inside a
 * navigation page that stays in the back stack.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Forms.Views;
using MvvmCross.Forms.Presenters.Attributes;
using CalreRel.Core.ViewModels.BatchScan;
using CalreRel.Core.Models.BatchScan;
using FFImageLoading.Work;
using Flurl.Util;

namespace CalreRel.Core.Pages.BatchScan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
	public partial class BatchScanControlPage : MvxContentPage<BatchScanControlViewModel>
    {
		public BatchScanControlPage ()
		{
			// Builds the compiled XAML layout; any code touching named elements must come after
			// this call.
			InitializeComponent ();
		}
        
    }
}
