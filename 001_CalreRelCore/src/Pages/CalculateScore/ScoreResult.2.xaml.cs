/*
 * Defines an MvvmCross page bound to ScoreResultViewModel, shown in the detail area of a
 * master-detail layout inside a navigation page, with its layout taken from compiled XAML.
 */
using CalreRel.Core.Resources;
using CalreRel.Core.ViewModels.CalculateScore;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.CalculateScore
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    public partial class ScoreResult : MvxContentPage<ScoreResultViewModel>
    {
        public ScoreResult()
        {
            // Builds the controls declared in the XAML part of this partial class, so they exist
            // before the page is used.
            InitializeComponent();
        }
    }
}
