/*
 * Builds the user statistics page from its XAML markup at runtime and assigns three named list
 * views from that markup to the page's fields.
 */
using CalreRel.Core.ViewModels.UserStatistics;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.UserStatistics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class UserStatistics : MvxContentPage<UserStatisticsViewModel>
    {
        private void __InitComponentRuntime()
        {
            // The markup must load first because the name lookups below search the element tree
            // that this call builds.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::CalreRel.Core.Pages.UserStatistics.UserStatistics))
            ;
            // Each lookup uses the element's name string from the markup and is typed as ListView,
            // so the name and element type in the markup must match.
            userScores = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>
            (this, "userScores");
            userScoreCharts = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>
            (this, "userScoreCharts");
            userNetCharts = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>
            (this, "userNetCharts");
            
        }
    }
}
