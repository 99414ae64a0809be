/*
 * Grid for one home-page news entry whose write-only properties push values straight into the
 * controls created by InitializeComponent.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Controls.HomePage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePageNewsItem : Grid
    {
        public HomePageNewsItem()
        {
            InitializeComponent();
        }

        public string NewsTitle
        {
            set
            {
                this.titleLabel.Text = value;
            }
        }

        public string NewsImageUrl
        {
            set
            {
                // The Uri constructor throws on null or relative text, so the value must be an
                // absolute URI.
                this.newsImage.Source = (ImageSource)new Uri(value);
            }
        }

        public string NewsContent
        {
            set
            {
                this.contentLabel.Text = value;
            }
        }

        public TapGestureRecognizer GestureRecognizer
        {
            set
            {
                // Each set adds another recognizer without removing earlier ones.
                this.newsGrid.GestureRecognizers.Add(value);
            }
        }
    }
}
