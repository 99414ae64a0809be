using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Test;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;

namespace CalreRel.Core.Pages.Test
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestOpticalFormPage : MvxContentPage<TestOpticalFormViewModel>
    {
    }
}
