/*
 * Keeps the fields of one book activity entry as an MvvmCross view model, so views bound to it
 * refresh when a value changes. The entry holds an id, a title and description, an attachment URL
 * with its MIME type, a page number, the title of the book content, and a view URL. Each setter
 * compares the new value with its backing field and returns early when they match, so repeating an
 * assignment raises no notification. Otherwise it stores the value and raises PropertyChanged for
 * that property only, because no property depends on another.
 */
using System;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Models.Books
{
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

        /// <summary>
        /// Integer properties use ==, so assigning the current value, such as 0 on a fresh
        /// instance, raises nothing.
        /// </summary>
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
                // Ordinal comparison counts case and culture differences as changes, so "abc" to
                // "ABC" raises a notification. Null to null counts as equal and returns early.
                if (String.Equals(_title, value, StringComparison.Ordinal))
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
                if (String.Equals(_description, value, StringComparison.Ordinal))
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
                if (String.Equals(_attachmentUrl, value, StringComparison.Ordinal))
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
                if (String.Equals(_mimeType, value, StringComparison.Ordinal))
                    return;
                _mimeType = value;
                RaisePropertyChanged(() => MimeType);
            }
        }

        /// <summary>
        /// No range is enforced, so zero or negative page numbers are stored and announced like any
        /// other value.
        /// </summary>
        public int PageNumber
        {
            get => _pageNumber;
            set
            {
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
                if (String.Equals(_bookContentTitle, value, StringComparison.Ordinal))
                    return;
                _bookContentTitle = value;
                RaisePropertyChanged(() => BookContentTitle);
            }
        }

        /// <summary>
        /// Matches the other string setters: ordinal check, store, then a single notification under
        /// this property's own name.
        /// </summary>
        public string ViewActivtyUrl
        {
            get => _viewActivtyUrl;
            set
            {
                if (String.Equals(_viewActivtyUrl, value, StringComparison.Ordinal))
                    return;
                _viewActivtyUrl = value;
                RaisePropertyChanged(() => ViewActivtyUrl);
            }
        }
    }
}
