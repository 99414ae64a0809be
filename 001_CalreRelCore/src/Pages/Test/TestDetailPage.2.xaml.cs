/*
 * Defines the page that MvvmCross shows for TestDetailViewModel in the master-detail pane, wrapped
 * in a navigation page; the constructor loads the compiled XAML, then sets the back-button title.
 */
using CalreRel.Core.ViewModels.Test;
using FFImageLoading.Transformations;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Test
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestDetailPage : MvxContentPage<TestDetailViewModel>
    {
        public TestDetailPage()
        {
            InitializeComponent();
            // Pages pushed on top of this one show an empty back-button label instead of this
            // page's title.
            NavigationPage.SetBackButtonTitle(this, String.Empty);
        }
    }
}
