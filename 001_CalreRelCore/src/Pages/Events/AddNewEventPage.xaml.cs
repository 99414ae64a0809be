/*
 * Content page bound to AddNewEventViewModel, shown as the master-detail detail inside a
 * navigation page; its constructor loads the compiled XAML layout.
 */
using System;
using CalreRel.Core.ViewModels.Events;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Events
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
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
                // The exception is only logged, so construction still finishes and the page is
                // returned even if loading failed.
                Console.WriteLine(ex);
            }
        }
    }
}
