/*
 * Shows an exam result as a tabbed page bound to ExamResultViewModel, with the tab bar placed at
 * the bottom on Android. Two properties build item templates in code rather than XAML. The score
 * template lays out each item's ScoreType and formatted Score in a grid row. The chart template
 * stacks each item's Name above a fixed-size chart bound to its Chart.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using DLToolkit.Forms.Controls;
using Microcharts.Forms;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ExamResultPage : MvxTabbedPage<ExamResultViewModel>
    {
        public ExamResultPage()
        {
            InitializeComponent();

            // This platform-specific call takes effect only on Android; other platforms keep their
            // default tab position.
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
        }

        /// <summary>
        /// Each read creates a new DataTemplate, and the template calls its factory once per item
        /// it renders.
        /// </summary>
        internal DataTemplate ScoreItemTemplate => new DataTemplate(CreateScoreCell);

        internal DataTemplate ChartItemTemplate => new DataTemplate(CreateChartCell);

        private static object CreateScoreCell()
        {
            var grid = new Grid
            {
                Padding = new Thickness(10)
            };
            // The star widths split the width inside the padding 2:1:1:1, so 500 units give 200,
            // 100, 100 and 100.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var scoreTypeLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start
            };
            // The label gets no column setting, so it sits in column 0.
            scoreTypeLabel.SetBinding(Label.TextProperty, new Binding("ScoreType"));
            grid.Children.Add(scoreTypeLabel);

            var scoreLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(scoreLabel, 1);
            // The format always shows three decimals, so a score of 7.5 displays as "7.500".
            scoreLabel.SetBinding(Label.TextProperty, new Binding("Score", stringFormat: "{0:0.000}"));
            grid.Children.Add(scoreLabel);

            return new MvxViewCell
            {
                View = grid
            };
        }

        private static object CreateChartCell()
        {
            var cell = new FlowStackCell
            {
                Padding = new Thickness(5)
            };

            var nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            // A dynamic resource is looked up by key and reapplied if the "headerTextStyle"
            // resource is later replaced.
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, "headerTextStyle");
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            cell.Children.Add(nameLabel);

            var chartView = new ChartView
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 200,
                WidthRequest = 200
            };
            // The chart is taken from each item's Chart property rather than built here.
            chartView.SetBinding(ChartView.ChartProperty, new Binding("Chart"));
            cell.Children.Add(chartView);

            return cell;
        }
    }
}
