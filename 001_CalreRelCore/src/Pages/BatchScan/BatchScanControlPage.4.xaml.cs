/*
 * A list item view for the batch scan screen is built in code: a card with the item name, a
 * solved/total count line, a progress bar and a fixed hint label. Its bindings use the relative
 * paths Name, SolvedQuestionCount, QuestionCount and Progress, so they resolve against whatever
 * BindingContext each created view receives. Colors and styles come from FindStaticResource, which
 * checks the page's resources before the application's.
 */
using CalreRel.Core.ViewModels.BatchScan;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class BatchScanControlPage : MvxContentPage<BatchScanControlViewModel>
    {
        public BatchScanControlPage() : base()
        {
            // Loads the compiled XAML; page-level Resources declared there are only filled in
            // after this call.
            InitializeComponent();
        }

        /// <summary>
        /// Builds a new view tree on each call and returns it as object, the shape a DataTemplate
        /// factory delegate expects.
        /// </summary>
        private object LoadDataTemplate()
        {
            var itemLayout = new StackLayout
            {
                Margin = new Thickness(10)
            };
            // Picks the light or dark background key by the current app theme, and updates when
            // the theme changes.
            itemLayout.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)FindStaticResource("PageBackgroundColor"),
                (Color)FindStaticResource("DarkPageBackgroundColor"));

            var headerLayout = new StackLayout
            {
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            var nameLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)FindStaticResource("LabelStyle")
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            headerLayout.Children.Add(nameLabel);
            itemLayout.Children.Add(headerLayout);

            var countLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 11,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                Style = (Style)FindStaticResource("LabelStyle"),
                VerticalOptions = LayoutOptions.Center
            };

            // Three spans give one label showing the two bound counts around a fixed separator,
            // e.g. "4" + separator + "10".
            var solvedSpan = new Span();
            solvedSpan.SetBinding(Span.TextProperty, "SolvedQuestionCount");
            var separatorSpan = new Span { Text = " Çözülen - Toplam " };
            var totalSpan = new Span();
            totalSpan.SetBinding(Span.TextProperty, "QuestionCount");

            var countText = new FormattedString();
            countText.Spans.Add(solvedSpan);
            countText.Spans.Add(separatorSpan);
            countText.Spans.Add(totalSpan);
            countLabel.FormattedText = countText;
            itemLayout.Children.Add(countLabel);

            var progressBar = new ProgressBar
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ProgressColor = Color.Green,
                VerticalOptions = LayoutOptions.Center
            };
            // The progress bar draws a fraction, so a bound 0.4 fills 40% of the bar.
            progressBar.SetBinding(ProgressBar.ProgressProperty, "Progress");
            itemLayout.Children.Add(progressBar);

            var hintLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)FindStaticResource("LabelStyle"),
                Text = "Düzenlemek İçin Dokunun"
            };
            itemLayout.Children.Add(hintLabel);

            return itemLayout;
        }

        private object FindStaticResource(string key)
        {
            // Page resources win over application resources when both define the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // The ResourceDictionary indexer throws when the key is missing here too, and each
            // caller's cast fails if the value has the wrong type.
            return Application.Current.Resources[key];
        }
    }
}
