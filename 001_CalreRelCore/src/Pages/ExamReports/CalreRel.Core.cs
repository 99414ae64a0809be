/*
 * Loads the report result page's layout from its XAML at runtime and binds its lesson statistics
 * list to code, on a page shown inside a navigation page that keeps history.
 */
namespace CalreRel.Core.Pages.ExamReports {
    using Microcharts;
    using Microcharts.Forms;
    using MvvmCross.Forms.Binding.Extensions;
    using MvvmCross.Forms.Views;
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\ExamReports\\ReportResultPage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [global::MvvmCross.Forms.Presenters.Attributes.MvxContentPagePresentation(WrapInNavigationPage=true, NoHistory=false)]
    public partial class ReportResultPage : MvxContentPage<CalreRel.Core.ViewModels.ExamReports.ReportResultViewModel> {
        
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::CalreRel.Core.Pages.ExamReports.ReportResultPage));
            // FindByName finds the ListView only after LoadFromXaml has built the element tree, so
            // this lookup must come second; the cast throws if the named element is not a
            // ListView.
            this.lessonStatistics = ((Xamarin.Forms.ListView)(this.FindByName("lessonStatistics")));
        }
    }
}
