/*
 * Shows one news item passed in by navigation: Prepare copies the item's title, content and HTML
 * source into bindable properties and builds an absolute image address from it. Each setter skips
 * equal values before SetProperty, so binding the same item again raises no change notifications.
 */
using System;
using System.Threading.Tasks;
using CalreRel.Core.Models.News;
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

        /// <summary>
        /// MvvmCross calls this with the navigation parameter before Initialize; the parameter is
        /// dereferenced here, so it must not be null.
        /// </summary>
        public override void Prepare(NewsModel parameter)
        {
            NewsModel = parameter;
            // A relative ImageUrl such as img/1.jpg resolves against the fixed base address; an
            // absolute ImageUrl replaces the base entirely.
            var url = new Uri(new Uri("https://news-images.example"), parameter.ImageUrl);
            ImageSource = url;
            Title = parameter.Title;
            Content = parameter.Content;
            HtmlSource = parameter.HtmlSource;
        }

        public NewsModel NewsModel
        {
            get => _newsModel;
            set
            {
                if (object.Equals(_newsModel, value))
                    return;

                SetProperty(ref _newsModel, value);
            }
        }


        public Uri ImageSource
        {
            get => _imageSource;
            set
            {
                // Uri overloads == to compare addresses by value, so an equal address held in a
                // new instance is skipped.
                if (_imageSource == value)
                    return;

                SetProperty(ref _imageSource, value);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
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
                if (Equals(_htmlSource, value))
                    return;

                SetProperty(ref _htmlSource, value);
            }
        }
    }
}
