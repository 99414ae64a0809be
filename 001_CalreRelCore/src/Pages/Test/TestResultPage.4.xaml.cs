using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Test
{
    /// <summary>
    /// Opens in the master/detail detail area inside a navigation page; NoHistory false keeps it on
    /// the back stack.
    /// </summary>
    [MvxMasterDetailPagePresentation(WrapInNavigationPage = true, Position = MasterDetailPosition.Detail,
        NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestResultPage : MvxContentPage<TestResultViewModel>
    {
    }
}
