/*
 * MvvmCross Forms page for ClassRoomsViewModel, built from compiled XAML and shown inside a
 * navigation page that keeps back history.
 */
using CalreRel.Core.ViewModels.SchoolManagement;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.SchoolManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ClassRoomsPage : MvxContentPage<ClassRoomsViewModel>
    {
        public ClassRoomsPage()
        {
            // Builds the XAML layout; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
