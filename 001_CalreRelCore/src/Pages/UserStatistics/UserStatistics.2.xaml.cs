/*
 * Loads this page's XAML into the instance at runtime, then looks up three named list views and
 * stores them in fields so code elsewhere can use them; the page is shown as the detail pane,
 * wrapped in a navigation page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using CalreRel.Core.ViewModels.UserStatistics;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.UserStatistics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    [XamlFilePath("Pages\\UserStatistics\\UserStatistics.xaml")]
    public partial class UserStatistics : MvxContentPage<UserStatisticsViewModel>
    {
        private void __InitComponentRuntime()
        {
            // This call must come first, because the lookups below search the name scope it
            // builds.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::CalreRel.Core.Pages.UserStatistics.UserStatistics));
            userScores = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "userScores");
            userScoreCharts = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "userScoreCharts");
            userNetCharts = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "userNetCharts");
        }
    }
}
