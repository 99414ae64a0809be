using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using CalreRel.Core.ViewModels.ExamReports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

 namespace CalreRel.Core.Pages.ExamReports
{
    [MvxModalPresentation(
       NoHistory = false)]
     [XamlCompilation(XamlCompilationOptions.Compile)]
     [XamlFilePath("Pages\\ExamReports\\ReportResultRankPage.xaml")]
     public partial class ReportResultRankPage : MvxContentPage<ReportResultRankViewModel>
    {
    }
}
