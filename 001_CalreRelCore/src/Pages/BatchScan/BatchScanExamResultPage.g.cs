using Xamarin.Forms;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.BatchScan;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms.Xaml;
namespace CalreRel.Core.Pages.BatchScan {
    [MvvmCross.Forms.Presenters.Attributes.MvxContentPagePresentationAttribute(NoHistory=false, WrapInNavigationPage=true)]
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\BatchScan\\BatchScanExamResultPage.xaml")]
    public partial class BatchScanExamResultPage : MvvmCross.Forms.Views.MvxContentPage<CalreRel.Core.ViewModels.BatchScan.BatchScanExamResultViewModel> {
        private void InitializeComponent() {
            #pragma warning disable 1591
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(CalreRel.Core.Pages.BatchScan.BatchScanExamResultPage));
            #pragma warning restore 1591
        }

        private sealed class ResultRowTemplate {
            internal object LoadDataTemplate() {
                ResourceDictionary resources = Application.Current.Resources;
                Style labelStyle = (Style)resources["LabelStyle"];
                double littleSize = (double)resources["littleSize"];
                Color lightBackground = (Color)resources["PageBackgroundColor"];
                Color darkBackground = (Color)resources["DarkPageBackgroundColor"];

                Grid grid = new Grid { Padding = new Thickness(10d) };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                for (int row = 0; row < 5; row++) {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                }

                void AddHeader(int column, string text) {
                    Label label = new Label {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = littleSize,
                        HorizontalOptions = LayoutOptions.End,
                        Style = labelStyle,
                        Text = text,
                        VerticalOptions = LayoutOptions.Center
                    };
                    Grid.SetRow(label, 0);
                    Grid.SetColumn(label, column);
                    grid.Children.Add(label);
                }

                void AddBand(int row) {
                    BoxView band = new BoxView { HeightRequest = 30d };
                    Grid.SetRow(band, row);
                    Grid.SetColumn(band, 0);
                    Grid.SetColumnSpan(band, 4);
                    band.SetAppThemeColor(VisualElement.BackgroundColorProperty, lightBackground, darkBackground);
                    grid.Children.Add(band);
                }

                void AddResultRow(int row, string title, string orderPath, string countPath, string percentPath) {
                    Label titleLabel = new Label {
                        HorizontalTextAlignment = TextAlignment.Start,
                        Style = labelStyle,
                        Text = title,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };
                    Grid.SetRow(titleLabel, row);
                    Grid.SetColumn(titleLabel, 0);
                    grid.Children.Add(titleLabel);

                    string[] paths = { orderPath, countPath, percentPath };
                    for (int i = 0; i < paths.Length; i++) {
                        Label valueLabel = new Label {
                            HorizontalTextAlignment = TextAlignment.End,
                            Style = labelStyle,
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        };
                        valueLabel.SetBinding(Label.TextProperty, paths[i]);
                        Grid.SetRow(valueLabel, row);
                        Grid.SetColumn(valueLabel, i + 1);
                        grid.Children.Add(valueLabel);
                    }
                }

                AddHeader(1, "Sıralama");
                AddHeader(2, "Toplam Katılımcı");
                AddHeader(3, "Yüzdelik Dilim");
                AddBand(1);
                AddResultRow(1, "Okul", "SchoolOrder", "SchoolParticipantCount", "SchoolPercent");
                AddResultRow(2, "İlçe", "DistrictOrder", "DistrictParticipantCount", "DistirctPercent");
                AddBand(3);
                AddResultRow(3, "İl", "ProvinceOrder", "ProvinceParticipantCount", "ProvincePercent");
                AddResultRow(4, "Genel", "CommonOrder", "CommonParticipantCount", "CommmonPercent");

                return new ViewCell { View = grid };
            }
        }
    }
}
