/*
 * Modal MvvmCross page for TestSelectQuestionViewModel that, whenever it appears, scrolls its flow
 * list to the view model's current question.
 */
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Test
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(NoHistory = false)]
	public partial class TestSelectQuestionPage : MvxContentPage<TestSelectQuestionViewModel>
	{
		public TestSelectQuestionPage()
		{
			InitializeComponent();
		}

		protected override async void OnAppearing()
		{
			// Centers the item equal to ViewModel.Question in the list, without animation, so the
			// selected question is visible on opening.
			flowListView.FlowScrollTo(ViewModel.Question, ScrollToPosition.Center, false);
			await Task.CompletedTask;
		}
	}
}
