/*
 * Code-behind for a user statistics page, typed to UserStatisticsViewModel and shown by MvvmCross
 * as the detail pane of a master-detail layout, wrapped in a navigation page that keeps history.
 */
using CalreRel.Core.Models;
using CalreRel.Core.ViewModels.UserStatistics;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.UserStatistics
{
    /// <summary>
    /// The UI portion of the MVVM structure for view
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class UserStatistics : MvxContentPage<UserStatisticsViewModel>
    {
        public UserStatistics()
        {
            // Builds the page from its XAML-compiled markup in the other half of this partial
            // class; named controls from that markup are not set until this call returns.
            InitializeComponent();
        }
    }
}
