/*
 * Builds the exam result tabbed page's views at runtime. The page's XAML is loaded, three named
 * elements are looked up into fields, and two list-row layouts are built in code. Each row is a
 * padded Grid whose first column is twice as wide as the rest, with labels bound by path to the
 * row item's properties. In a user score row, ShowRank chooses between the rank and participant
 * labels and dash placeholders in the same columns; the placeholders' binding uses a converter
 * found in page or application resources.
 */
using FFImageLoading.Forms;

using Microcharts;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using SkiaSharp;

using CalreRel.Core.ViewModels.Exam;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CalreRel.Core.Resources;

namespace CalreRel.Core.Pages.Exam
{
    [MvxContentPagePresentation( WrapInNavigationPage = true, NoHistory = false )]
    public partial class ExamResultPage : MvxTabbedPage<ExamResultViewModel>
    {
        /// <summary>
        /// LoadFromXaml must run before the lookups, because FindByName searches the name scope
        /// that loading the XAML sets up.
        /// </summary>
        private void __InitComponentRuntime()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ExamResultPage));
            lessonStatistics =
                ((global::MvvmCross.Forms.Views.MvxListView) (global::Xamarin.Forms.NameScopeExtensions.FindByName<
                    global::MvvmCross.Forms.Views.MvxListView>((global::Xamarin.Forms.Element) this,
                    "lessonStatistics")));
            UserScores =
                ((global::MvvmCross.Forms.Views.MvxListView) (global::Xamarin.Forms.NameScopeExtensions.FindByName<
                    global::MvvmCross.Forms.Views.MvxListView>((global::Xamarin.Forms.Element) this,
                    "UserScores")));
            detailsTab =
                ((global::Xamarin.Forms.ContentPage) (global::Xamarin.Forms.NameScopeExtensions.FindByName<
                    global::Xamarin.Forms.ContentPage>((global::Xamarin.Forms.Element) this, "detailsTab")));
        }

        /// <summary>
        /// Five star columns in a 2:1:1:1:1 ratio; with 600 units of width minus 20 of padding,
        /// each unit is about 96.7, so the lesson name gets about 193 and each count about 97.
        /// </summary>
        private object LoadLessonStatisticTemplate()
        {
            var grid = new Grid { Padding = new Thickness(10d) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var lessonName = new Label();
            // No column is set, so this label stays in column 0 next to the four count columns.
            lessonName.SetBinding(Label.TextProperty, "LessonName");
            grid.Children.Add(lessonName);

            grid.Children.Add(CreateCenteredCountLabel(1, "CorrectAnswerCount"));
            grid.Children.Add(CreateCenteredCountLabel(2, "WrongAnswerCount"));
            grid.Children.Add(CreateCenteredCountLabel(3, "NullAnswerCount"));
            grid.Children.Add(CreateCenteredCountLabel(4, "NetCount"));

            // Wrapping the grid in an MvxViewCell lets it be returned as a list cell whose
            // bindings resolve against that row's item.
            return new MvxViewCell { View = grid };
        }

        /// <summary>
        /// Shared by the four count columns so that each count label gets the same centring, column
        /// placement and binding.
        /// </summary>
        private static Label CreateCenteredCountLabel(int column, string path)
        {
            var label = new Label { HorizontalOptions = LayoutOptions.Center };
            Grid.SetColumn(label, column);
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// Four star columns in a 2:1:1:1 ratio: score type name, formatted score, rank, then
        /// participant count.
        /// </summary>
        private object LoadUserScoreTemplate()
        {
            var grid = new Grid { Padding = new Thickness(10d) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var scoreTypeName = new Label { HorizontalTextAlignment = TextAlignment.Start };
            scoreTypeName.SetBinding(Label.TextProperty, "ScoreTypeName");
            grid.Children.Add(scoreTypeName);

            var formattedScore = new Label { HorizontalTextAlignment = TextAlignment.Center };
            Grid.SetColumn(formattedScore, 1);
            formattedScore.SetBinding(Label.TextProperty, "FormattedScore");
            grid.Children.Add(formattedScore);

            var userRank = new Label { HorizontalTextAlignment = TextAlignment.Center };
            Grid.SetColumn(userRank, 2);
            userRank.SetBinding(Label.TextProperty, "UserRank");
            // The rank label and the dash placeholder share column 2; which one shows depends on
            // ShowRank and on the converter applied to the placeholder's binding.
            userRank.SetBinding(VisualElement.IsVisibleProperty, "ShowRank");
            grid.Children.Add(userRank);

            var totalParticipants = new Label { HorizontalTextAlignment = TextAlignment.Center };
            Grid.SetColumn(totalParticipants, 3);
            totalParticipants.SetBinding(Label.TextProperty, "TotalParticipants");
            totalParticipants.SetBinding(VisualElement.IsVisibleProperty, "ShowRank");
            grid.Children.Add(totalParticipants);

            var rankPlaceholder = new Label { HorizontalTextAlignment = TextAlignment.Center, Text = "-" };
            Grid.SetColumn(rankPlaceholder, 2);
            // The converter is looked up by key each time this method runs; if no resource has
            // that key, the cast yields null and the binding carries no converter.
            rankPlaceholder.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ShowRank", converter: (IValueConverter) FindStaticResource("negateBooleanConverter")));
            grid.Children.Add(rankPlaceholder);

            var participantsPlaceholder = new Label { HorizontalTextAlignment = TextAlignment.Center, Text = "-" };
            Grid.SetColumn(participantsPlaceholder, 3);
            participantsPlaceholder.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ShowRank", converter: (IValueConverter) FindStaticResource("negateBooleanConverter")));
            grid.Children.Add(participantsPlaceholder);

            return new MvxViewCell { View = grid };
        }

        /// <summary>
        /// Page resources are searched before application resources, so a page entry with the same
        /// key wins. Null comes back when neither has the key, including when there is no current
        /// Application.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
