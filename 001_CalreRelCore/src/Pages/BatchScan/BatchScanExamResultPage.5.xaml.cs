/*
 * Builds a list-cell template whose cell stacks two centered rows. The first row is bound to the
 * item's Key.ScoreType, and the second pairs a fixed "Puan" label with Key.Score. Every label
 * takes its style from the page's resources and falls back to the application's.
 */
using CalreRel.Core.ViewModels.BatchScan;
using DevOmr.Core;
using LiteDB;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchScanExamResultPage : MvxContentPage<BatchScanExamResultViewModel>
    {
        /// <summary>
        /// The factory lambda runs for each cell the list creates, so every cell gets its own
        /// views, and its bindings resolve against that cell's binding context.
        /// </summary>
        public DataTemplate LoadDataTemplate() => new DataTemplate(() =>
        {
            #region view definitions
            var cell = new ViewCell();

            var collectedListView = new StackLayout();

            var scoreTypeWrapper = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var scoreTypeValue = new Label { Style = FindLabelStyle() };
            scoreTypeValue.SetBinding(Label.TextProperty, "Key.ScoreType");

            var scoreWrapper = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var scorePlaceholder = new Label { Style = FindLabelStyle(), Text = "Puan" };

            var scoreValue = new Label { Style = FindLabelStyle() };
            // The "0.000" format keeps three decimals, so a score of 12.5 shows as 12.500.
            scoreValue.SetBinding(Label.TextProperty, new Binding("Key.Score", stringFormat: "{0:0.000}"));
            #endregion

            #region view composition
            scoreTypeWrapper.Children.Add(scoreTypeValue);
            collectedListView.Children.Add(scoreTypeWrapper);

            scoreWrapper.Children.Add(scorePlaceholder);
            scoreWrapper.Children.Add(scoreValue);
            collectedListView.Children.Add(scoreWrapper);

            cell.View = collectedListView;
            return cell;
            #endregion
        });

        /// <summary>
        /// The page's "LabelStyle" wins when present. Otherwise the application dictionary is
        /// indexed directly, which throws when that key is absent.
        /// </summary>
        private Style FindLabelStyle() =>
            Resources != null && Resources.TryGetValue("LabelStyle", out var style)
                ? (Style)style
                : (Style)Application.Current.Resources["LabelStyle"];
    }
}
