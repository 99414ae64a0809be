/*
 * Builds the home page's list row for one user score: a ViewCell holding a two-column grid with an
 * icon, the name and date on the top row, and the score line below. Tapping a row runs a command
 * read from the binding context of the element named "userScores" and passes the row's own item to
 * it. Named elements and resources are looked up by walking parentValues in order, and resources
 * fall back to the application's dictionary.
 */
#pragma warning disable 1591

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CalreRel.Core.Pages.Home {
    
    
    [global::MvvmCross.Forms.Presenters.Attributes.MvxMasterDetailPagePresentationAttribute(global::MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, Position=global::MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, WrapInNavigationPage=true, NoHistory=true, Icon="logo")]
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\Home\\HomePage.xaml")]
    public partial class HomePage : global::MvvmCross.Forms.Views.MvxContentPage<global::CalreRel.Core.ViewModels.Home.HomeViewModel> {
        
        private sealed partial class mf {
            
            /// <summary>
            /// Each call creates a new cell with its own controls and bindings. The paths Name,
            /// ResultDate and ScoreString are read from that cell's binding context.
            /// </summary>
            internal object LoadDataTemplate() {
                var cell = new ViewCell();

                var grid = new Grid
                {
                    RowSpacing = 2D,
                    Margin = new Thickness(5D),
                    ColumnSpacing = 10D,
                    Padding = new Thickness(5D, 5D, 5D, 0D)
                };
                // The three rows size to their content. The icon spans all of them, so the text
                // lines stack beside it.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The first column is as wide as the icon, and the second column takes the
                // remaining width for the text.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                var tapGesture = new TapGestureRecognizer();
                // The row's own context is the item, so the command is read through the
                // BindingContext of the element named userScores instead.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectUserScoreCommand", source: FindByName("userScores")));
                // The "." path passes the whole row item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tapGesture);

                // The direct casts on looked-up resources throw if the key holds a value of
                // another type. A missing key gives null.
                var iconLabel = new Label
                {
                    FontFamily = (string)FindResource("MaterialFontFamily"),
                    Text = "\uF539",
                    TextColor = AppColors.PrimaryLightColor,
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 30D,
                    HeightRequest = 30D,
                    FontSize = 26D,
                    VerticalOptions = LayoutOptions.Center
                };
                // Spanning all three rows keeps the centred icon level with the whole text block.
                Grid.SetRowSpan(iconLabel, 3);
                grid.Children.Add(iconLabel);

                var nameLabel = new Label
                {
                    TextColor = Color.Black,
                    FontSize = 14D,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(nameLabel, 1);
                Grid.SetRow(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                grid.Children.Add(nameLabel);

                var dateLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    TextColor = AppColors.PrimaryTextColor,
                    FontSize = 12D,
                    FontAttributes = FontAttributes.Bold
                };
                // The date shares row 0 and column 1 with the name. End alignment puts it on the
                // right of that line, with the name on the left.
                Grid.SetColumn(dateLabel, 1);
                Grid.SetRow(dateLabel, 0);
                dateLabel.SetBinding(Label.TextProperty, new Binding("ResultDate", converter: (IValueConverter)FindResource("dayOfWeekConverter")));
                grid.Children.Add(dateLabel);

                var scoreLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start
                };
                Grid.SetColumn(scoreLayout, 1);
                Grid.SetRow(scoreLayout, 1);

                var scoreIconLabel = new Label
                {
                    FontFamily = (string)FindResource("MaterialFontFamily"),
                    Text = "\uF2C7",
                    TextColor = AppColors.PrimaryColor,
                    WidthRequest = 16D,
                    HeightRequest = 16D,
                    FontSize = 12D
                };
                scoreLayout.Children.Add(scoreIconLabel);

                var scoreLabel = new Label();
                scoreLabel.SetBinding(Label.TextProperty, new Binding("ScoreString"));
                scoreLabel.Style = (Style)FindResource("valueLabel");
                scoreLabel.LineBreakMode = LineBreakMode.WordWrap;
                // Long score text wraps by word and stops at three lines.
                scoreLabel.MaxLines = 3;
                scoreLayout.Children.Add(scoreLabel);

                grid.Children.Add(scoreLayout);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Only bindable values have a name scope to search. The first match wins, and null
            /// means no scope knew the name.
            /// </summary>
            private object FindByName(string name) {
                foreach (var value in parentValues)
                {
                    var scope = value is BindableObject bindable ? NameScope.GetNameScope(bindable) : null;
                    var found = scope?.FindByName(name);
                    if (found != null)
                        return found;
                }
                return null;
            }

            /// <summary>
            /// Element dictionaries are checked first, in parentValues order, and then the
            /// application's resources. The method returns null if neither has the key.
            /// </summary>
            private object FindResource(string key) {
                foreach (var value in parentValues)
                {
                    if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                        return resource;
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appResource))
                    return appResource;
                return null;
            }
        }
    }
}
#pragma warning restore 1591
