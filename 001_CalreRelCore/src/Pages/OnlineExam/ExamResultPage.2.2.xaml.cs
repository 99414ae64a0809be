/*
 * Builds, in code, the list-cell template for exam results. Each cell is a grid whose top row
 * holds three column headers and whose next four rows each pair a title with three labels bound to
 * properties of the item. The template factory calls small label and separator builders. Each
 * builder looks up styles, font sizes and colors through FindResource, which tries the page's
 * resources before the application's.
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
        public ExamResultPage()
        {
            // InitializeComponent must run before CreateResultTemplate is used, so any resources
            // declared in the page's XAML are present when FindResource checks Resources.
            InitializeComponent();           
        }

        internal DataTemplate CreateResultTemplate()
        {
            // The lambda runs once per templated item, so every cell gets its own grid and labels,
            // and each builder repeats its resource lookups per cell.
            return new DataTemplate(() =>
            {
                var grid = new Grid { Padding = new Thickness(10) };
                // Column 0 sizes to the row titles, and the three star columns share the remaining
                // width equally under the headers at columns 1 to 3.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                for (var column = 0; column < 3; column++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Row 0 holds the headers and rows 1 to 4 hold the four result levels, all sharing
                // the height equally.
                for (var row = 0; row < 5; row++)
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                grid.Children.Add(CreateHeaderLabel("Sıralama", 1));
                grid.Children.Add(CreateHeaderLabel("Toplam Katılımcı", 2));
                grid.Children.Add(CreateHeaderLabel("Yüzdelik Dilim", 3));

                // Separators are added before the labels of their row, so they sit beneath those
                // labels as a band behind rows 1 and 3, shading every other data row.
                grid.Children.Add(CreateSeparator(1));
                grid.Children.Add(CreateTitleLabel("Okul", 1));
                grid.Children.Add(CreateValueLabel("SchoolOrder", 1, 1));
                grid.Children.Add(CreateValueLabel("SchoolParticipantCount", 1, 2));
                grid.Children.Add(CreateValueLabel("SchoolPercent", 1, 3));

                grid.Children.Add(CreateTitleLabel("İlçe", 2));
                grid.Children.Add(CreateValueLabel("DistrictOrder", 2, 1));
                grid.Children.Add(CreateValueLabel("DistrictParticipantCount", 2, 2));
                grid.Children.Add(CreateValueLabel("DistirctPercent", 2, 3));

                grid.Children.Add(CreateSeparator(3));
                grid.Children.Add(CreateTitleLabel("İl", 3));
                grid.Children.Add(CreateValueLabel("ProvinceOrder", 3, 1));
                grid.Children.Add(CreateValueLabel("ProvinceParticipantCount", 3, 2));
                grid.Children.Add(CreateValueLabel("ProvincePercent", 3, 3));

                grid.Children.Add(CreateTitleLabel("Genel", 4));
                grid.Children.Add(CreateValueLabel("CommonOrder", 4, 1));
                grid.Children.Add(CreateValueLabel("CommonParticipantCount", 4, 2));
                grid.Children.Add(CreateValueLabel("CommmonPercent", 4, 3));

                return new ViewCell { View = grid };
            });
        }

        private Label CreateHeaderLabel(string text, int column)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = (double)FindResource("littleSize"),
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)FindResource("LabelStyle"),
                Text = text,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(label, 0);
            // Header columns start at 1, leaving the cell above the title column empty.
            Grid.SetColumn(label, column);
            return label;
        }

        private Label CreateTitleLabel(string text, int row)
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)FindResource("LabelStyle"),
                Text = text,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            return label;
        }

        private Label CreateValueLabel(string path, int row, int column)
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                Style = (Style)FindResource("LabelStyle"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The path resolves against the item bound to the cell, not against the page's view
            // model.
            label.SetBinding(Label.TextProperty, path);
            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);
            return label;
        }

        private BoxView CreateSeparator(int row)
        {
            var boxView = new BoxView { HeightRequest = 30d };
            // The band switches between the light and dark page background colors as the app theme
            // changes.
            boxView.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)FindResource("PageBackgroundColor"),
                (Color)FindResource("DarkPageBackgroundColor"));
            Grid.SetRow(boxView, row);
            Grid.SetColumn(boxView, 0);
            // A span of 4 covers the title column plus all three value columns.
            Grid.SetColumnSpan(boxView, 4);
            return boxView;
        }

        private object FindResource(string key)
        {
            // A page-level entry wins over an application-level entry with the same key, and
            // callers cast the result, so each key must hold the expected type.
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
