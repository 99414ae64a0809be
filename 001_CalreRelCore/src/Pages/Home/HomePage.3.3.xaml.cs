/*
 * Code-behind for a page bound to HomeViewModel, which MvvmCross shows in the master-detail detail
 * area, wrapped in a navigation page with NoHistory set.
 */
using CalreRel.Core.Components;
using CalreRel.Core.ViewModels.Home;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Home {
  [MvxMasterDetailPagePresentation (MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail, NoHistory = true, Icon = "logo")]
  public partial class HomePage :MvxContentPage<HomeViewModel> {
    public HomePage()
    {
      this.Initialize();
    }

    public void Initialize()
    {
      // Builds the controls declared in the page's XAML; the constructor reaches this through
      // Initialize.
      InitializeComponent();
    }
  }
}
