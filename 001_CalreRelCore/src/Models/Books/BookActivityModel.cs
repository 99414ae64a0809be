/*
 * Holds the data of one book activity as bindable properties: an id, a title and description, an
 * attachment URL with its MIME type, a page number, a content title and a view URL. Every setter
 * follows the same pattern. It compares the incoming value with the stored one and returns early
 * when they match; otherwise it stores the value and raises PropertyChanged for that property, so
 * bound views refresh only on real changes.
 */
using System;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Models.Books
{
    /// <summary>
    /// Derives from MvxViewModel, whose RaisePropertyChanged the setters use; no commands or
    /// lifecycle overrides are declared here.
    /// </summary>
    public class BookActivityModel : MvxViewModel
    {
        private int _id;
        private string _title;
        private string _description;
        private string _attachmentUrl;
        private string _mimeType;
        private int _pageNumber;
        private string _bookContentTitle;
        private string _viewActivtyUrl;

        public int Id
        {
            get => _id;
            set
            {
                if (_id == value)
                    return;

                _id = value;
                RaisePropertyChanged(() => Id);
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                // Ordinal comparison is case-sensitive and culture-free, so changing "Intro" to
                // "intro" still notifies, while setting null over null does not.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;

                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;

                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public string AttachmentUrl
        {
            get => _attachmentUrl;
            set
            {
                // The URL and MIME type are stored as given; nothing here checks their format or
                // keeps them consistent with each other.
                if (string.Equals(_attachmentUrl, value, StringComparison.Ordinal))
                    return;

                _attachmentUrl = value;
                RaisePropertyChanged(() => AttachmentUrl);
            }
        }

        public string MimeType
        {
            get => _mimeType;
            set
            {
                if (string.Equals(_mimeType, value, StringComparison.Ordinal))
                    return;

                _mimeType = value;
                RaisePropertyChanged(() => MimeType);
            }
        }

        public int PageNumber
        {
            get => _pageNumber;
            set
            {
                // Integer fields use plain equality, so assigning the current page number again
                // raises no notification.
                if (_pageNumber == value)
                    return;

                _pageNumber = value;
                RaisePropertyChanged(() => PageNumber);
            }
        }

        public string BookContentTitle
        {
            get => _bookContentTitle;
            set
            {
                if (string.Equals(_bookContentTitle, value, StringComparison.Ordinal))
                    return;

                _bookContentTitle = value;
                RaisePropertyChanged(() => BookContentTitle);
            }
        }

        public string ViewActivtyUrl
        {
            get => _viewActivtyUrl;
            set
            {
                if (string.Equals(_viewActivtyUrl, value, StringComparison.Ordinal))
                    return;

                _viewActivtyUrl = value;
                RaisePropertyChanged(() => ViewActivtyUrl);
            }
        }
    }
}
