/*
 * Shows a modal MvvmCross page bound to OptikFormViewModel, kept in navigation history because
 * NoHistory is false.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxModalPresentation(NoHistory = false)]
	public partial class OptikFormPage : MvxContentPage<OptikFormViewModel>
	{
		public OptikFormPage()
		{
			// Builds the controls from the page's compiled XAML.
			InitializeComponent();
		}

		protected async override void OnAppearing()
        {
			// The awaited task is already complete, so appearing runs no work here.
			await Task.CompletedTask;
        }
	}
}
