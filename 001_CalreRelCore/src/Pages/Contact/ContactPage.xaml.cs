/*
 * Displays the contact view for ContactViewModel in the detail pane of a master-detail layout,
 * wrapped in a navigation page with history kept; the constructor loads the compiled XAML, then
 * listens for size changes.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels.Contact;

namespace CalreRel.Core.Pages.Contact
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, NoHistory = false, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : MvxContentPage<ContactViewModel>
    {
        public ContactPage()
        {

            try
            {
                InitializeComponent();
                // Subscribed only after InitializeComponent returns without throwing.
                SizeChanged += MainPageSizeChanged;
            }
            catch (Exception)
            {
            }
        }

        void MainPageSizeChanged(object sender, EventArgs e)
        {
            // A 480 by 800 page (width by height) takes the first branch; equal sides take the
            // second.
            if (Height > Width) { } //Portrait
            else { } //Lanscape
        }
    }
}
