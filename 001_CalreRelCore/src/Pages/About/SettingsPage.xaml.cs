/*
 * Defines a Xamarin.Forms settings page that MvvmCross binds to SettingsViewModel, with its XAML
 * compiled at build time and the page kept in navigation history.
 */
namespace CalreRel.Core.Pages.About {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [MvvmCross.Forms.Presenters.Attributes.MvxContentPagePresentationAttribute(NoHistory=false)]
    public partial class SettingsPage : MvvmCross.Forms.Views.MvxContentPage<CalreRel.Core.ViewModels.About.SettingsViewModel> {
        
        public SettingsPage() {
            // Builds the page's controls from its XAML; named elements stay unset until this runs.
            this.InitializeComponent();
        }
    }
}
