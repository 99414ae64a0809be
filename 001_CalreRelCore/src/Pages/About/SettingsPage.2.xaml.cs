/*
 * Code-behind for a settings page bound to SettingsViewModel, with build-time compiled XAML and
 * MvvmCross presentation that keeps it in history.
 */
using CalreRel.Core.ViewModels.About;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.About
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(NoHistory = false)]
    public partial class SettingsPage : MvxContentPage<SettingsViewModel>
    {
        public SettingsPage()
        {
            // Loads the XAML-declared controls, so they exist only after this call.
            InitializeComponent();
        }
    }
}
