/*
 * Code-behind for a XAML page that MvvmCross presents inside a navigation page and binds to
 * ClassRoomDetailViewModel.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

using CalreRel.Core.ViewModels.SchoolManagement;
using CalreRel.Core.Helpers;

namespace CalreRel.Core.Pages.SchoolManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class ClassRoomDetailPage : MvxContentPage<ClassRoomDetailViewModel>
    {
        public ClassRoomDetailPage()
        {
            // Builds the controls declared in the page's compiled XAML; without this call the page
            // stays empty.
            InitializeComponent();
        }
    }
}
