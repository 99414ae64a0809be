/*
 * Defines a Xamarin.Forms page bound to TestPickerViewModel, which MvvmCross shows modally while
 * keeping navigation history, with its layout compiled from XAML.
 */
using CalreRel.Core.ViewModels.Assignments;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Assignments
{
	[MvxModalPresentation(NoHistory = false)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TestPickerPage : MvxContentPage<TestPickerViewModel>
	{
		public TestPickerPage()
		{
			// Builds the XAML-defined controls; any code touching named elements must run after
			// this call.
			InitializeComponent();
		}
	}
}
