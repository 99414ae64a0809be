/*
 * Defines a page bound to AddNewEventViewModel, shown in the detail area of a master-detail layout
 * inside a navigation page and kept in navigation history.
 */
using System;
using CalreRel.Core.ViewModels.Events;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Events
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class AddNewEventPage : MvxContentPage<AddNewEventViewModel>
    {
        public AddNewEventPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // The exception is only written to the console, so construction still completes
                // even if the markup failed to load.
                Console.WriteLine(ex);
            }
        }
    }
}
