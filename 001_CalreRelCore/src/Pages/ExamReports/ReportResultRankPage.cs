namespace CalreRel.Core.Pages.ExamReports {
    using MvvmCross.Forms.Presenters.Attributes;
    using MvvmCross.Forms.Views;
    using CalreRel.Core.ViewModels.ExamReports;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(NoHistory=false)]
    public partial class ReportResultRankPage : MvxContentPage<ReportResultRankViewModel> {
    }
}
