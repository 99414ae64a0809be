/*
 * Contact detail page for ContactViewModel, which MvvmCross shows in the detail area of a
 * master-detail layout inside a navigation page; the constructor builds the XAML layout, then
 * subscribes to size changes.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Contact;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using CalreRel.Core.ViewModels.Main;
using CalreRel.Core.Controls;

namespace CalreRel.Core.Pages.Contact
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class ContactPage : MvxContentPage<ContactViewModel>
    {
        public ContactPage()
        {
            try
            {
                // Creates the controls declared in the page's XAML.
                InitializeComponent();
                // Fires whenever the page's layout size changes, such as on rotation.
                SizeChanged += MainPageSizeChanged;
            }
            catch (Exception e)
            {
            }
        }

        private void MainPageSizeChanged(object sender, EventArgs e)
        {
            // Height and Width hold the page's current laid-out size.
            var height = Height;
            var width = Width;
        }
    }
}
