/*
 * Defines the home page, an MvvmCross Forms page bound to HomeViewModel. The presenter shows it as
 * the detail side of a master-detail layout, wraps it in a navigation page and keeps it out of
 * back history. Besides the constructor for the XAML, it builds a list cell in code, and that
 * cell's bindings resolve against each item's binding context rather than the page's view model.
 */
using CalreRel.Core.ViewModels.Home;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Home
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true, Icon = "logo")]
    public partial class HomePage : MvxContentPage<HomeViewModel>
    {
        public HomePage()
        {
            // Loads the paired XAML, so it must run before any code touches the elements declared
            // there.
            InitializeComponent();
        }

        /// <summary>
        /// Builds a ViewCell whose grid shows a day, a fixed icon glyph and a name side by side in
        /// columns 100 and 50 units wide, with the rest going to the name.
        /// </summary>
        private object LoadDataTemplate()
        {
            var tapGesture = new TapGestureRecognizer()
            {
                NumberOfTapsRequired = 1,
            };
            // A single tap runs the item's ShowEventDetail command, and the path is resolved
            // against the cell's item.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowEventDetail"));

            var dayLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#A64C79"),
                FontSize = (double)App.Current.Resources["smallMediumSize"],
                LineBreakMode = LineBreakMode.WordWrap,
            };
            // The app resource converter turns StartDate into the shown text, and since no column
            // is set the label stays in column 0.
            dayLabel.SetBinding(Label.TextProperty, new Binding("StartDate", BindingMode.Default, (IValueConverter)App.Current.Resources["dayOfWeekConverter"], null));

            var iconLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontFamily = (string)App.Current.Resources["MaterialFontFamily"],
                Text = "瘝",
                TextColor = AppColors.PrimaryColor,
                FontSize = 22,
            };
            Grid.SetColumn(iconLabel, 1);

            var nameLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Xamarin.Forms.Color)App.Current.Resources["headerTextColor"],
                MaxLines = 3,
                Style = (Xamarin.Forms.Style)App.Current.Resources["valueLabel"],
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            // The name wraps to at most three lines with tail truncation, and its star column gets
            // whatever width is left after the fixed 150 units.
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            Grid.SetColumn(nameLabel, 2);

            // The tap recognizer is attached to the grid, so a tap on any of the three labels
            // triggers it.
            return new ViewCell()
            {
                View = new Grid()
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(100)},
                        new ColumnDefinition { Width = new GridLength(50)},
                        new ColumnDefinition { Width= GridLength.Star},
                    },
                    GestureRecognizers =
                    {
                        tapGesture,
                    },
                    Children =
                    {
                        dayLabel,
                        iconLabel,
                        nameLabel,
                    }
                },
            };
        }
    }
}
