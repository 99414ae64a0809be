#pragma warning disable 1591

namespace CalreRel.Core.Pages.OnlineExam {
    
    
    /// <summary>
    /// ExamResultPage
    /// </summary>
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [global::MvvmCross.Forms.Presenters.Attributes.MvxContentPagePresentationAttribute(WrapInNavigationPage=true, NoHistory=false)]
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\OnlineExam\\ExamResultPage.xaml")]
    public partial class ExamResultPage : global::MvvmCross.Forms.Views.MvxContentPage<global::CalreRel.Core.ViewModels.OnlineExam.ExamResultViewModel> {
        
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ExamResultPage));
            lessonStatistics = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "lessonStatistics");
        }
    }
}
