/*
 * Defines a page bound to TestResultViewModel, shown in the detail area of a master-detail layout
 * inside a navigation page.
 */
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Test
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentationAttribute(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public class TestResultPage : MvxContentPage<TestResultViewModel>
    {
    }
}
