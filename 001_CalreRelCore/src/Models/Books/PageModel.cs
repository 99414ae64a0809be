/*
 * Bindable page of a book, stored through LiteDB with PageId as its key and linked to its book
 * through BookId. Setters skip equal values and raise change notifications only for themselves,
 * because no property here depends on another. A page's content can be referenced by FileUrl or
 * held as an open Stream.
 */
using System.IO;
using System.Windows.Input;
using LiteDB;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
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
        private Stream _stream;

        /// <summary>
        /// LiteDB stores PageId as the document _id, so it must be unique across the pages of all
        /// books in the same collection.
        /// </summary>
        [BsonId]
        public int PageId
        {
            get => _pageId;
            set
            {
                if (_pageId == value) return;
                _pageId = value;
                RaisePropertyChanged(() => PageId);
            }
        }
        
        public int PageNumber
        {
            get => _pageNumber;
            set
            {
                if (_pageNumber == value) return;
                _pageNumber = value;
                RaisePropertyChanged(() => PageNumber);
            }
        }
        
        public int BookId
        {
            get => _bookId;
            set
            {
                if (_bookId == value) return;
                _bookId = value;
                RaisePropertyChanged(() => BookId);
            }
        }
        
        public string FileUrl
        {
            get => _fileUrl;
            set
            {
                if (_fileUrl == value) return;
                _fileUrl = value;
                RaisePropertyChanged(() => FileUrl);
            }
        }

        public Color BgColor
        {
            get => _bgColor;
            set
            {
                // Xamarin.Forms Color is a value type compared by its components, so assigning an
                // equal colour raises nothing.
                if (_bgColor == value) return;
                _bgColor = value;
                RaisePropertyChanged(() => BgColor);
            }
        }

        public ICommand PageSelectedCommand
        {
            get => _pageSelectedCommand;
            set
            {
                if (Equals(_pageSelectedCommand, value)) return;
                _pageSelectedCommand = value;
                RaisePropertyChanged(() => PageSelectedCommand);
            }
        }

        public Stream Stream
        {
            get => _stream;
            set
            {
                // Replacing the stream only swaps the reference, and this model disposes neither
                // the old stream nor the new one.
                if (Equals(_stream, value)) return;
                _stream = value;
                RaisePropertyChanged(() => Stream);
            }
        }

        public PageModel()
        {
            // Set on the field, not the property, so construction raises no change notification,
            // and pages start transparent until BgColor is assigned.
            _bgColor = Color.Transparent;
        }
    }
}
