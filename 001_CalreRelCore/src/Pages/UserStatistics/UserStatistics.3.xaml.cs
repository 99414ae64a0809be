/*
 * Builds, in code, the row layout for the userScores list on a page bound to
 * UserStatisticsViewModel. The constructor gives the list a DataTemplate that calls
 * CreateUserScoreCell for each cell. Each cell is a grid whose labels bind to the item's Name and
 * ResultDateStr, and whose tap and delete button pass the item to commands on the view model.
 * FindResource supplies fonts and styles, looking first on the page and then on the application.
 */
using CalreRel.Core.Controls;
using CalreRel.Core.ViewModels.UserStatistics;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.UserStatistics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail,
        WrapInNavigationPage = true, NoHistory = false)]
    public partial class UserStatistics : MvxContentPage<UserStatisticsViewModel>
    {
        public UserStatistics()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates userScores; the factory delegate
            // then runs once per cell, so every row gets its own controls.
            userScores.ItemTemplate = new DataTemplate(CreateUserScoreCell);
        }

        private ViewCell CreateUserScoreCell()
        {
            var grid = new Grid
            {
                Margin = new Thickness(5),
                Padding = new Thickness(5, 5, 5, 0),
                ColumnSpacing = 10,
                RowSpacing = 2
            };
            // The grid has five auto-height rows: the icon and delete button span all five, while
            // both labels sit in row 0. Column 1 takes the remaining width, and columns 0 and 2
            // size to their content.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var tap = new TapGestureRecognizer();
            // Inside a cell the BindingContext is the list item, so the command is reached through
            // the list's own BindingContext (the view model), while the "." parameter passes the
            // item itself.
            tap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.SelectUserScoreCommand", source: userScores));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(tap);

            var icon = new Label
            {
                FontFamily = (string)FindResource("MaterialFontFamily"),
                Style = (Style)FindResource("JustFontIconStyle"),
                Text = "\uDB81\uDD3C"
            };
            Grid.SetRowSpan(icon, 5);
            grid.Children.Add(icon);

            var nameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("LabelStyle")
            };
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            grid.Children.Add(nameLabel);

            var dateLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)FindResource("LabelStyle")
            };
            // The date shares row 0, column 1 with the name; Start and End alignment place them at
            // opposite edges of that same cell.
            Grid.SetRow(dateLabel, 0);
            Grid.SetColumn(dateLabel, 1);
            dateLabel.SetBinding(Label.TextProperty, new Binding("ResultDateStr"));
            grid.Children.Add(dateLabel);

            var deleteButton = new ExtendedButton
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40,
                ImageSource = new FontImageSource
                {
                    FontFamily = (string)FindResource("MaterialFontFamily"),
                    Glyph = "\uDB82\uDE7A",
                    Size = 22,
                    Color = AppColors.PrimaryColor
                }
            };
            Grid.SetRow(deleteButton, 0);
            Grid.SetRowSpan(deleteButton, 5);
            Grid.SetColumn(deleteButton, 2);
            deleteButton.SetBinding(Button.CommandProperty,
                new Binding("BindingContext.DeleteUserScoreCommand", source: userScores));
            deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            // The delete button shows only while the item's IsTryingExamResult is true.
            deleteButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTryingExamResult"));
            grid.Children.Add(deleteButton);

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// The page's Resources are checked first, then Application.Current.Resources, whose
        /// indexer throws if the key is missing there too.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
