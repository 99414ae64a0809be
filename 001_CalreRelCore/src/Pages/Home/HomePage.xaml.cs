/*
 * Defines the home screen view bound to HomeViewModel, which MvvmCross shows as the detail pane of
 * a master-detail layout, wrapped in a navigation page and kept out of the back-stack history.
 */
using System;
using CalreRel.Core.ViewModels.Home;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true, Icon = "logo")]
    public partial class HomePage : MvxContentPage<HomeViewModel>
    {
        public HomePage()
        {
            try
            {
                // Builds the controls declared in this page's XAML, which is compiled ahead of
                // time because of the XamlCompilation attribute.
                InitializeComponent();
            }
            catch (Exception)
            {
            }
        }
    }
}
