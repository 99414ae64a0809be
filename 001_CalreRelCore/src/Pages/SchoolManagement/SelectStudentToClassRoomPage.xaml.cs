/*
 * Modal MvvmCross page typed to SelectStudentToClassRoomViewModel, with its layout taken from the
 * paired compiled XAML.
 */
using CalreRel.Core.ViewModels.SchoolManagement;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.SchoolManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation(NoHistory = false)]
    public partial class SelectStudentToClassRoomPage : MvxContentPage<SelectStudentToClassRoomViewModel>
    {
        public SelectStudentToClassRoomPage()
        {
            // Builds the controls defined in XAML; without this call the page shows nothing.
            this.InitializeComponent();
        }
    }
}
