/*
 * Builds the home screen bound to HomeViewModel, shown by MvvmCross in the detail area of a
 * master-detail layout. A static factory supplies the score row template: a two-column grid with
 * score type left and formatted score right.
 */
using CalreRel.Core.ViewModels.Home;
using CalreRel.Core.ViewModels.Profile;
using CalreRel.DataContracts;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Home
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true, Icon = "logo")]
    public class HomePage : MvxContentPage<HomeViewModel>
    {
        private static DataTemplate CreateScoreItemTemplate()
        {
            // The lambda runs per item, so each row gets its own grid; bindings resolve against
            // that item, which must expose ScoreTypeName and FormattedScore.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The star column takes whatever width the fixed 100-unit column leaves, so a
                // 360-wide row gives the name 260.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

                var scoreTypeLabel = new Label();
                Grid.SetColumn(scoreTypeLabel, 0);
                scoreTypeLabel.SetBinding(Label.TextProperty, new Binding("ScoreTypeName"));
                grid.Children.Add(scoreTypeLabel);

                var scoreLabel = new Label();
                Grid.SetColumn(scoreLabel, 1);
                scoreLabel.SetBinding(Label.TextProperty, new Binding("FormattedScore"));
                scoreLabel.HorizontalTextAlignment = TextAlignment.Center;
                grid.Children.Add(scoreLabel);

                return grid;
            });
        }
    }
}
