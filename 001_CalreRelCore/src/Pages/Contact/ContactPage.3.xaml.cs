/*
 * Shows the contact detail page bound to a ContactViewModel, presented as the detail side of a
 * master-detail layout inside a navigation page that keeps history. The constructor loads the XAML
 * layout, then hooks a handler that reads the page's height and width whenever its size changes.
 */
using System;

using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Forms.Presenters.Attributes;
using DevOmr.Core;
using CalreRel.Core.Models;
using CalreRel.Core.ViewModels.Contact;

namespace CalreRel.Core.Pages.Contact
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : MvxContentPage<ContactViewModel>
    {

        public ContactPage()
        {
            try
            {
                InitializeComponent();

                // Hooked after InitializeComponent, so the handler only runs once the XAML
                // controls exist; Xamarin.Forms raises SizeChanged whenever Width or Height
                // changes.
                SizeChanged += MainPageSizeChanged;
            }
            catch (Exception ex)
            {

            }
        }

        private void MainPageSizeChanged(object sender, EventArgs e)
        {
            double page_height = this.Height;
            double page_width = this.Width;
        }
    }
}
