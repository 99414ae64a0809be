/*
 * Shows one news item passed in through navigation by copying its image, title, content and HTML
 * source into bindable properties. MvvmCross calls Prepare with the NewsModel before Initialize,
 * so every property is already set by the time initialization runs. Each setter compares the new
 * value with the stored one first and skips the change notification when nothing differs.
 */
using System;
using System.Threading.Tasks;
using CalreRel.Core.Models.News;
using CalreRel.Core.Services.Interfaces;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.News
{
    public class NewsViewModel : MvxViewModel<NewsModel>
    {
        private NewsModel _newsModel;
        private Uri _imageSource;
        private string _title;
        private string _content;
        private HtmlWebViewSource _htmlSource;

        public override async Task Initialize()
        {
            await base.Initialize();
        }

        public override void Prepare(NewsModel parameter)
        {
            NewsModel = parameter;

            var uri = new Uri("https://content.example");
            // ImageUrl is resolved against a fixed base address. A relative path such as img/a.png
            // becomes that host followed by /img/a.png, while an absolute URL in ImageUrl replaces
            // the base entirely.
            var imageUri = new Uri(uri, parameter.ImageUrl);

            ImageSource = imageUri;
            Title = parameter.Title;
            Content = parameter.Content;
            HtmlSource = parameter.HtmlSource;
        }

        public NewsModel NewsModel
        {
            get => _newsModel;
            set
            {
                if (Equals(_newsModel, value)) return;
                SetProperty(ref _newsModel, value);
            }
        }


        public Uri ImageSource
        {
            get => _imageSource;
            set
            {
                // Uri equality compares the addresses, so assigning an equal Uri raises no
                // notification.
                if (_imageSource == value) return;
                SetProperty(ref _imageSource, value);
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                // Ordinal comparison skips the notification only when the text is identical
                // character for character, with case counting.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _title, value);
            }
        }

        public string Content
        {
            get => _content;
            set
            {
                if (string.Equals(_content, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _content, value);
            }
        }


        public HtmlWebViewSource HtmlSource
        {
            get => _htmlSource;
            set
            {
                if (Equals(_htmlSource, value)) return;
                SetProperty(ref _htmlSource, value);
            }
        }
    }
}
