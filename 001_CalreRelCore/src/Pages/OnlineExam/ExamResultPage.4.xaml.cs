/*
 * Builds in code a list cell that shows a result at four levels in a grid of labels.
 * CreateResultCell sets up a grid of 4 columns and 5 rows, puts headers in row 0, then adds shaded
 * bands and one result row each for rows 1 to 4. Each value label is bound by property path to the
 * cell's binding context. Fonts, styles and colors come from the application's resource
 * dictionary, so those keys must exist before a cell is built.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{


    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ExamResultPage : MvxContentPage<ExamResultViewModel>
    {
        /// <summary>
        /// Each call returns a new, independent cell. Column 0 sizes to its title text, and the
        /// three value columns share the rest equally.
        /// </summary>
        internal static ViewCell CreateResultCell()
        {
            var grid = new Grid { Padding = new Thickness(10) };

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            for (int column = 0; column < 3; column++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (int row = 0; row < 5; row++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Headers start at column 1 because column 0 holds the row titles and has no header.
            AddHeader(grid, "Sıralama", 1);
            AddHeader(grid, "Toplam Katılımcı", 2);
            AddHeader(grid, "Yüzdelik Dilim", 3);

            // The band is added before the labels of its row, so as an earlier child it is drawn
            // beneath them. Shading only rows 1 and 3 gives alternating stripes.
            AddBand(grid, 1);
            AddResultRow(grid, 1, "Okul", "SchoolOrder", "SchoolParticipantCount", "SchoolPercent");
            AddResultRow(grid, 2, "İlçe", "DistrictOrder", "DistrictParticipantCount", "DistirctPercent");

            AddBand(grid, 3);
            AddResultRow(grid, 3, "İl", "ProvinceOrder", "ProvinceParticipantCount", "ProvincePercent");
            AddResultRow(grid, 4, "Genel", "CommonOrder", "CommonParticipantCount", "CommmonPercent");

            return new ViewCell { View = grid };
        }

        private static object Resource(string key)
        {
            // Callers cast the result, so "littleSize" must hold a double, style keys a Style and
            // color keys a Color, or the cast throws.
            return Application.Current.Resources[key];
        }

        private static void AddHeader(Grid grid, string text, int column)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = (double)Resource("littleSize"),
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)Resource("LabelStyle"),
                Text = text,
                VerticalOptions = LayoutOptions.Center
            };
            // Row 0 is the header row for every column.
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            grid.Children.Add(label);
        }

        private static void AddBand(Grid grid, int row)
        {
            var band = new BoxView { HeightRequest = 30 };
            Grid.SetRow(band, row);
            Grid.SetColumn(band, 0);
            // Spanning all 4 columns makes the band stretch across the whole row.
            Grid.SetColumnSpan(band, 4);
            // Picks the light or dark color according to the app theme.
            band.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)Resource("PageBackgroundColor"),
                (Color)Resource("DarkPageBackgroundColor"));
            grid.Children.Add(band);
        }

        private static void AddResultRow(Grid grid, int row, string title, string orderPath, string countPath, string percentPath)
        {
            var titleLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)Resource("LabelStyle"),
                Text = title,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(titleLabel, row);
            Grid.SetColumn(titleLabel, 0);
            grid.Children.Add(titleLabel);

            AddValue(grid, row, 1, orderPath);
            AddValue(grid, row, 2, countPath);
            AddValue(grid, row, 3, percentPath);
        }

        private static void AddValue(Grid grid, int row, int column, string path)
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                Style = (Style)Resource("LabelStyle"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The path is resolved against the cell's binding context, so the bound item must
            // expose a property with this exact name. A path that doesn't match leaves the label
            // empty instead of throwing.
            label.SetBinding(Label.TextProperty, new Binding(path));
            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);
            grid.Children.Add(label);
        }
    }
}
