/*
 * Code-behind for a Xamarin.Forms page bound to AddClassRoomViewModel, with precompiled XAML,
 * which MvvmCross presents modally.
 */
using CalreRel.Core.ViewModels.SchoolManagement;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;
namespace CalreRel.Core.Pages.SchoolManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPresentation()]
    public partial class AddClassRoomPage : MvxContentPage<AddClassRoomViewModel>
    {
        public AddClassRoomPage()
        {
            // Builds the controls declared in the XAML, so named elements are null before this
            // call.
            InitializeComponent();
        }
    }
}
