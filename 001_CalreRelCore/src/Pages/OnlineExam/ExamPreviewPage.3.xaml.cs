/*
 * Shows the exam preview page in the detail pane of a master-detail layout, inside a navigation
 * page, bound to ExamPreviewViewModel.
 */
using MvvmCross.Forms.Presenters;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.OnlineExam;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
	[MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
	public partial class ExamPreviewPage : MvxContentPage<ExamPreviewViewModel>
	{
		public ExamPreviewPage()
		{
			// Loads the page's XAML, so named elements are unset before this call.
			InitializeComponent();
		}
	}
}
