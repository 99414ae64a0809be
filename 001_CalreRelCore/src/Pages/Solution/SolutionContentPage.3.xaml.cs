/*
 * MvvmCross content page for SolutionContentViewModel; the presentation attribute wraps it in a
 * navigation page and keeps it in history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Solution;
using CalreRel.Core.Helpers;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Solution
{
	[MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
	public partial class SolutionContentPage : MvxContentPage<SolutionContentViewModel>
	{
		public SolutionContentPage()
		{
			// Loads the XAML-defined layout so its named controls exist once construction
			// finishes.
			InitializeComponent();
		}
    }
}
