/*
 * Shows user statistics as a tabbed page bound to UserStatisticsViewModel, presented by MvvmCross
 * as the detail of a master-detail layout inside a navigation page that stays in the back stack.
 */
using System;
using CalreRel.Core.ViewModels.UserStatistics;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.UserStatistics
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class UserStatistics : MvxTabbedPage<UserStatisticsViewModel>
    {
        public UserStatistics()
        {
            // Starts true so only the page's first OnAppearing sees it set.
            _firstTime = true;
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnAppearing()
        {
            if (_firstTime)
            {
                _firstTime = false;
            }

            base.OnAppearing();
        }
    }
}
