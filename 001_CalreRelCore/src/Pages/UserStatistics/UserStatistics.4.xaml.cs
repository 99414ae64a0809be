using CalreRel.Core.ViewModels.UserStatistics;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.UserStatistics
{
    /// <summary>
    /// Shown in the side-menu detail area inside a navigation page; NoHistory false keeps it on the
    /// back stack.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail,
        WrapInNavigationPage = true, NoHistory = false)]
    public partial class UserStatistics : MvxContentPage<UserStatisticsViewModel>
    {
    }
}
