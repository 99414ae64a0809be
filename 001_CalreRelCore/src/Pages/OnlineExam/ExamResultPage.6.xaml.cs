/*
 * Loads the exam result page's XAML at runtime and then stores the list view named
 * lessonStatistics in a field of the page.
 */
using CalreRel.Core.Renders.Dialogs;
using CalreRel.Core.Tools;
using CalreRel.Core.ViewModels.OnlineExam;
using FFImageLoading.Forms;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.TizenSpecific;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamResultPage : MvxContentPage<ExamResultViewModel>
    {
        private void __InitComponentRuntime ()
        {
            // This must run before the lookup below, because named elements only exist once the
            // XAML has been loaded.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::CalreRel.Core.Pages.OnlineExam.ExamResultPage));
            // The XAML name must match exactly, and the element must be a ListView.
            lessonStatistics = this.FindByName<global::Xamarin.Forms.ListView> ("lessonStatistics");
        }
    }
}
