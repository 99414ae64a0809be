using System;
using CalreRel.Core.ViewModels.UserStatistics;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.UserStatistics
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail, NoHistory = false)]
    public partial class UserStatistics : MvxTabbedPage<UserStatisticsViewModel>
    {
        /// <summary>
        /// Starts true from the constructor and is cleared on the first OnAppearing, so it marks
        /// whether the page has appeared yet.
        /// </summary>
        private bool _firstTime;

        public UserStatistics()
        {
            _firstTime = true;
            // Any exception from InitializeComponent is caught and discarded, so construction
            // still completes.
            try
            {
                InitializeComponent();
            }
            catch (Exception) { }
        }

        protected override void OnAppearing()
        {
            // Only the first appearance clears the flag; later appearances leave it false.
            if (_firstTime)
            {
                _firstTime = false;
            }
            // The base handler runs on every appearance, after the flag update.
            base.OnAppearing();
        }
    }
}
