/*
 * Page bound to AddNewEventViewModel, shown in the master-detail detail area inside a navigation
 * page and kept in back history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Events;
using System;

namespace CalreRel.Core.Pages.Events
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail, NoHistory = false)]
    public partial class AddNewEventPage : MvxContentPage<AddNewEventViewModel>
    {
        public AddNewEventPage()
        {
            // Any exception from loading the XAML is written to the console and swallowed, so
            // construction still completes.
            try
            {
                InitializeComponent();
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }

        }
    }
}
