/*
 * Exam result screen as a tabbed page bound to ExamResultViewModel, shown wrapped in a navigation
 * page and kept in back history.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
	public partial class ExamResultPage : MvxTabbedPage<ExamResultViewModel>
	{
		public ExamResultPage()
		{
			// Builds the page's tabs from its compiled XAML.
			InitializeComponent();
		}
	}
}
