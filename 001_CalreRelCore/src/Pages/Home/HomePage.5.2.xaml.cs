/*
 * Builds the home page's list rows in code. Each item becomes a three-column grid holding a
 * weekday label, a fixed icon glyph and the item's name, and a tap anywhere on the row runs the
 * item's ShowEventDetail command. The page is presented as the detail side of a master-detail
 * layout, wrapped in a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Home;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Home
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail,
        WrapInNavigationPage = true, NoHistory = true, Icon = "logo")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : MvxContentPage<HomeViewModel>
    {
        public HomePage()
        {
            // Must run first, because it creates the listView field from XAML that the last line
            // assigns to.
            InitializeComponent();

            // The factory runs for each cell the list creates, so every row gets its own grid,
            // labels and recognizer.
            var listDataTemplate = new DataTemplate(() =>
            {
                var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };

                // The fixed 100 and 50 widths keep the day and icon columns aligned across rows,
                // while the star-sized name column takes whatever width remains.
                var dateColumn = new ColumnDefinition { Width = new GridLength(100) };
                var timeColumn = new ColumnDefinition { Width = new GridLength(50) };
                var nameColumn = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };

                grid.ColumnDefinitions.Add(dateColumn);
                grid.ColumnDefinitions.Add(timeColumn);
                grid.ColumnDefinitions.Add(nameColumn);

                var gestureRecognizer = new TapGestureRecognizer();
                // Bindings inside the template resolve against each row's item, not against the
                // page's view model.
                gestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowEventDetail"));
                gestureRecognizer.NumberOfTapsRequired = 1;

                grid.GestureRecognizers.Add(gestureRecognizer);

                var day = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = (double)Application.Current.Resources["smallMediumSize"],
                    TextColor = Color.FromHex("#A64C79"),
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // No column is set, so the label stays in the default column 0. Each resource key
                // must exist, or the lookup throws when a cell is built.
                day.SetBinding(Label.TextProperty, new Binding("StartDate", converter: (IValueConverter)Application.Current.Resources["dayOfWeekConverter"]));
                day.VerticalTextAlignment = TextAlignment.Center;
                day.VerticalOptions = LayoutOptions.Center;

                grid.Children.Add(day);

                var time = new Label
                {
                    Text = "瘝",
                    TextColor = AppColors.PrimaryColor,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontFamily = (string)Application.Current.Resources["MaterialFontFamily"],
                    FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("22")
                };
                // Places the glyph, drawn with the material font, in the middle column.
                Grid.SetColumn(time, 1);

                grid.Children.Add(time);

                var headerTitle = new Label
                {
                    TextColor = (Color)Application.Current.Resources["headerTextColor"],
                    Style = (Style)Application.Current.Resources["valueLabel"],
                    MaxLines = 3,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(headerTitle, 2);
                // Long names wrap to at most three lines, and the rest is cut off with a trailing
                // ellipsis.
                headerTitle.SetBinding(Label.TextProperty, "Name");
                headerTitle.VerticalTextAlignment = TextAlignment.Center;
                headerTitle.VerticalOptions = LayoutOptions.Center;

                grid.Children.Add(headerTitle);

                var viewCell = new ViewCell
                {
                    View = grid
                };

                return viewCell;
            });

            listView.ItemTemplate = listDataTemplate;
        }
    }
}
