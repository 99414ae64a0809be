/*
 * Detail-pane page for UserStatisticsViewModel, which MvvmCross shows in a master-detail layout,
 * wrapped in a navigation page.
 */
using System;
using CalreRel.Core.ViewModels.UserStatistics;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.UserStatistics
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false,
        Position = MasterDetailPosition.Detail)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserStatistics : MvxContentPage<UserStatisticsViewModel>
    {
        public UserStatistics()
        {
            try
            {
                // Builds the controls declared in the page's XAML, which the XamlCompilation
                // attribute has compiled at build time.
                InitializeComponent();
            }
            catch (Exception) { }
        }
    }
}
