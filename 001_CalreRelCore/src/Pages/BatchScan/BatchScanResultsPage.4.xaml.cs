/*
 * Builds, in code, the row template for a batch scan results list, where each row is a five-column
 * grid of bold labels bound to properties of its data item. Colors, font sizes and the label style
 * are looked up by key, first in the page's own resources and then in the application's.
 * CreateResultItemTemplate wraps the row factory in a DataTemplate so that a list can build one
 * grid per item.
 */
namespace CalreRel.Core.Pages.BatchScan
{
    using MvvmCross.Forms.Views;
    using CalreRel.Core.ViewModels.BatchScan;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// 最近写分数页面s.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchScanResultsPage: MvxContentPage<BatchScanResultsViewModel>
	{
        /// <summary>
        /// 最近写分数页面.
        /// </summary>
        public BatchScanResultsPage()
		{
			// Loads the page's XAML, including the page-level Resources that FindResource searches
			// first.
			InitializeComponent ();
		}

        /// <summary>
        /// 成绩行模板.
        /// </summary>
        internal DataTemplate CreateResultItemTemplate()
        {
            // The DataTemplate calls CreateResultItem each time a row is needed, so every row gets
            // its own grid and labels.
            return new DataTemplate(CreateResultItem);
        }

        private object CreateResultItem()
        {
            var grid = new Grid
            {
                Padding = new Thickness(10, 5, 0, 5)
            };
            // The first color is used in the light theme and the second in the dark theme.
            grid.SetOnAppTheme(
                VisualElement.BackgroundColorProperty,
                FindResource("PageBackgroundColor"),
                FindResource("DarkPageBackgroundColor"));

            // Two fixed 50-unit columns sit at both ends, and the middle three split the rest
            // 2:1:1, so 300 spare units give 150, 75 and 75.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

            grid.Children.Add(CreateResultLabel(0, "smallMediumSize", "SchoolOrder"));
            grid.Children.Add(CreateResultLabel(1, "smallMediumSize", "UserName"));
            grid.Children.Add(CreateResultLabel(2, "littleSize", "ScoreTypeName"));
            // Shows the score with three decimals, so 8.5 becomes "8.500".
            grid.Children.Add(CreateResultLabel(3, "littleSize", "Score", "{0:0.000}"));
            grid.Children.Add(CreateResultLabel(4, "smallMediumSize", "CommonOrder"));

            return grid;
        }

        private Label CreateResultLabel(int column, string fontSizeKey, string path, string stringFormat = null)
        {
            var label = new Label();
            Grid.SetColumn(label, column);
            label.FontAttributes = FontAttributes.Bold;
            // The key must resolve to a double, because a null result cannot be unboxed.
            label.FontSize = (double)FindResource(fontSizeKey);
            label.HorizontalOptions = LayoutOptions.Start;
            label.Style = (Style)FindResource("LabelStyle");
            // The path is resolved against the row's BindingContext, which is the list item.
            label.SetBinding(Label.TextProperty, path, stringFormat: stringFormat);
            label.VerticalOptions = LayoutOptions.Center;
            return label;
        }

        private object FindResource(string key)
        {
            // Page resources win over application resources that use the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // The key was found in neither dictionary.
            return null;
        }
	}
}
