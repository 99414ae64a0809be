using CalreRel.Core.ViewModels.ExamReports;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.ExamReports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(NoHistory = false)]
    public partial class ReportResultRankPage : MvxContentPage<ReportResultRankViewModel>
    {
	}
}
