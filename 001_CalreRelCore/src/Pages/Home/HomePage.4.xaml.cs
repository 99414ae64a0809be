/*
 * Shows the home view model in the detail area of a master-detail layout, wrapped in a navigation
 * page and kept out of back history. The XAML list of speakers is bound in code to the view
 * model's Speakers collection. A shared template builds each event row by hand: a grid with day,
 * icon and name columns, whose styles and converter are looked up in application resources each
 * time a row is created.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Home;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Home
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail,
        WrapInNavigationPage = true, NoHistory = true, Icon = "logo")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : MvxContentPage<HomeViewModel>
    {
        private static readonly DataTemplate EventTemplate = new DataTemplate(CreateEventCell);

        public HomePage()
        {
            // Must run first, because it creates ListViewSpeakers from the XAML and that field is
            // used next.
            InitializeComponent();

            ListViewSpeakers.SetBinding(ListView.ItemsSourceProperty, "Speakers");
        }

        /// <summary>
        /// The cast throws if the stored value is not of type T.
        /// </summary>
        private static T Resource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Runs once per row the template creates, so Application.Current and its resources must
        /// exist by then.
        /// </summary>
        private static object CreateEventCell()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            // Picks the light or dark resource by the current app theme.
            grid.SetOnAppTheme(VisualElement.BackgroundColorProperty,
                Resource<object>("PageBackgroundColor"),
                Resource<object>("DarkPageBackgroundColor"));
            // The two fixed columns take 150 units and the star column gets the rest, so a
            // 360-wide row leaves 210 for the name.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // Resolves against the row's item, so each tap runs that event's own command.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "ShowEventDetail");
            grid.GestureRecognizers.Add(tapGesture);

            var dayLabel = new Label
            {
                FontSize = Resource<double>("smallMediumSize"),
                HorizontalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                Style = Resource<Style>("LabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            dayLabel.SetBinding(Label.TextProperty,
                new Binding("StartDate", converter: Resource<IValueConverter>("dayOfWeekConverter")));
            // No column is set, so it stays in column 0.
            grid.Children.Add(dayLabel);

            var iconLabel = new Label
            {
                Style = Resource<Style>("JustFontIconStyle"),
                Text = "\uDB82\uDEA5",
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(iconLabel, 1);
            grid.Children.Add(iconLabel);

            var nameLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 3,
                Style = Resource<Style>("LabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(nameLabel, 2);
            nameLabel.SetBinding(Label.TextProperty, "Name");
            grid.Children.Add(nameLabel);

            return new ViewCell { View = grid };
        }
    }
}
