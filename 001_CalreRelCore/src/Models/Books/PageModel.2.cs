/*
 * Represents one book page for binding, holding its ids, page number, file location, background
 * colour and selection command. Each setter returns early on an equal value and otherwise raises a
 * change notification through the MvvmCross base class.
 */
using System;
using System.Windows.Input;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Books
{
    public class PageModel : MvxViewModel
    {
        private int _pageId;
        private int _pageNumber;
        private int _bookId;
        private string _fileUrl;
        private Color _bgColor;
        private ICommand _pageSelectedCommand;

        public PageModel()
        {
            // The page starts transparent, and because the setter skips equal values, assigning
            // Transparent to a new page raises no notification.
            _bgColor = Color.Transparent;
        }

        public int PageId
        {
            get => _pageId;
            set
            {
                if (_pageId == value)
                    return;

                _pageId = value;
                RaisePropertyChanged(() => PageId);
            }
        }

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

        public int BookId
        {
            get => _bookId;
            set
            {
                if (_bookId == value)
                    return;

                _bookId = value;
                RaisePropertyChanged(() => BookId);
            }
        }

        public string FileUrl
        {
            get => _fileUrl;
            set
            {
                if (string.Equals(_fileUrl, value, StringComparison.Ordinal))
                    return;

                _fileUrl = value;
                RaisePropertyChanged(() => FileUrl);
            }
        }

        public Color BgColor
        {
            get => _bgColor;
            set
            {
                // Color is a struct, so this compares values rather than references: an equal
                // colour built separately raises nothing.
                if (_bgColor == value)
                    return;

                _bgColor = value;
                RaisePropertyChanged(() => BgColor);
            }
        }

        public ICommand PageSelectedCommand
        {
            get => _pageSelectedCommand;
            set
            {
                // Commands are compared with Equals, so assigning the same command instance again
                // raises no notification.
                if (Equals(_pageSelectedCommand, value))
                    return;

                _pageSelectedCommand = value;
                RaisePropertyChanged(() => PageSelectedCommand);
            }
        }
    }
}
