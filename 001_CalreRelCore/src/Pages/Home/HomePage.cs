/*
 * Builds a list-row template in code: a ViewCell wrapping a three-column grid that shows an item's
 * start date, a fixed icon glyph and its name. Tapping the row runs the item's ShowEventDetail
 * command. Styles, sizes and the converter come from FindResource, which looks in the page's
 * resources and then the application's.
 */
namespace CalreRel.Core.Pages.Home {
    
    using MvvmCross.Forms.Views;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [MvvmCross.Forms.Presenters.Attributes.MvxMasterDetailPagePresentationAttribute(Position=MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, WrapInNavigationPage=true, NoHistory=true, Icon="logo")]
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\Home\\HomePage.xaml")]
    public partial class HomePage : MvxContentPage<CalreRel.Core.ViewModels.Home.HomeViewModel> {
        
        private object LoadDataTemplate() {
            var grid = new Grid {
                ColumnSpacing = 0D,
                RowSpacing = 0D
            };
            // The background follows the light or dark app theme, using one of two colour
            // resources.
            grid.SetOnAppTheme(VisualElement.BackgroundColorProperty, FindResource("PageBackgroundColor"), FindResource("DarkPageBackgroundColor"));
            // The date and icon columns are fixed at 100 and 50 units, and the star column gives
            // the name whatever width is left.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            
            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The binding path is resolved against the cell's BindingContext, so the command comes
            // from each list item, not from the page's view model.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowEventDetail"));
            grid.GestureRecognizers.Add(tapGesture);
            
            var dateLabel = new Label();
            // The size is applied only when the resource exists and is a double; otherwise the
            // label keeps its default font size.
            if (FindResource("smallMediumSize") is double fontSize)
                dateLabel.FontSize = fontSize;
            dateLabel.HorizontalOptions = LayoutOptions.Start;
            dateLabel.LineBreakMode = LineBreakMode.WordWrap;
            dateLabel.Style = FindResource("LabelStyle") as Style;
            // If the converter resource is missing, the binding has no converter and shows
            // StartDate's plain text form.
            dateLabel.SetBinding(Label.TextProperty, new Binding("StartDate", converter: FindResource("dayOfWeekConverter") as IValueConverter));
            dateLabel.VerticalOptions = LayoutOptions.Center;
            dateLabel.VerticalTextAlignment = TextAlignment.Center;
            // No column is set here, so the date label sits in column 0.
            grid.Children.Add(dateLabel);
            
            var iconLabel = new Label();
            Grid.SetColumn(iconLabel, 1);
            iconLabel.Style = FindResource("JustFontIconStyle") as Style;
            iconLabel.Text = "\U000f0aa5";
            iconLabel.VerticalOptions = LayoutOptions.Center;
            grid.Children.Add(iconLabel);
            
            var nameLabel = new Label();
            Grid.SetColumn(nameLabel, 2);
            nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
            // Long names wrap to at most three lines and are then cut off at the end.
            nameLabel.MaxLines = 3;
            nameLabel.Style = FindResource("LabelStyle") as Style;
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            nameLabel.VerticalOptions = LayoutOptions.Center;
            nameLabel.VerticalTextAlignment = TextAlignment.Center;
            grid.Children.Add(nameLabel);
            
            var viewCell = new ViewCell();
            viewCell.View = grid;
            return viewCell;
        }
        
        /// <summary>
        /// A page-level key shadows an application-wide key of the same name. A missing key returns
        /// null, which callers absorb through 'as' casts and type patterns.
        /// </summary>
        private object FindResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
