/*
 * Builds in code the row template for a list of exam results. CreateResultTemplate returns a
 * DataTemplate whose factory makes one six-column grid per row. The grid holds a bold, wrapped
 * name label and five centered labels built by CreateCountLabel. FindResource looks up styles and
 * sizes first in the page's resources, then in the application's.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CalreRel.Core.ViewModels.ExamReports;

namespace CalreRel.Core.Pages.ExamReports
{
    public partial class ReportResultPage : MvxContentPage<ReportResultViewModel>
    {
        // Row template of the result list: test name, answer counts, net and average.
        internal DataTemplate CreateResultTemplate()
        {
            // The factory runs once for each cell it creates, so no labels are shared between
            // rows; bindings resolve against each row's item.
            return new DataTemplate(() =>
            {
                var grid = new Grid { Padding = new Thickness(10) };
                // The star weights total 7, so the name column takes 2/7 of the width; on 350
                // units that is 100 for the name and 50 for each count.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // The casts on FindResource results throw when a key is missing or of another type;
                // the font size is an OnPlatform<double> resource, read through its conversion.
                var nameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = (OnPlatform<double>)FindResource("smallMediumSize"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    MaxLines = 2,
                    Style = (Style)FindResource("LabelStyle")
                };
                // No column is set, so the name label sits in column 0.
                nameLabel.SetBinding(Label.TextProperty, "TestName");
                grid.Children.Add(nameLabel);

                grid.Children.Add(CreateCountLabel(1, "CorrectAnswerCount"));
                grid.Children.Add(CreateCountLabel(2, "WrongAnswerCount"));
                grid.Children.Add(CreateCountLabel(3, "NullAnswerCount"));
                grid.Children.Add(CreateCountLabel(4, "NetCount"));
                // Only the average is formatted, e.g. 7.456 shows as 7.46; the counts use their
                // default text.
                grid.Children.Add(CreateCountLabel(5, "Average", "{0:0.00}"));

                return new ViewCell { View = grid };
            });
        }

        private Label CreateCountLabel(int column, string path, string stringFormat = null)
        {
            var label = new Label { HorizontalOptions = LayoutOptions.Center };
            Grid.SetColumn(label, column);
            label.Style = (Style)FindResource("LabelStyle");
            // A null stringFormat leaves the bound value unformatted.
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            return label;
        }

        private object FindResource(string key)
        {
            // A key in the page's resources takes precedence over the same key in the
            // application's resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // Null is returned when neither dictionary has the key.
            return null;
        }
    }
}
