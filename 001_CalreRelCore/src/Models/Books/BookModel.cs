/*
 * Bindable model of one book that is also stored through LiteDB, keyed by BookId. Each setter
 * skips an equal value, stores the new one, then raises change notifications for its own property
 * and for any computed property that reads it, such as Title, DisplayPagesWarning, HasReview,
 * HasPrev, HasNext and HasExam. The computed properties have no backing field, so a bound view
 * refreshes them only when a setter they depend on raises their name. Page navigation state sits
 * in CurrentPage, NextPage and PreviousPage, which are assigned from outside, and the HasPrev and
 * HasNext flags compare those three.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CalreRel.Core.ViewModels;
using LiteDB;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Models.Books
{
    public class BookModel : BaseViewModel
    {
        private int _bookId;
        private int _displayOrder;
        private string _bookName;
        private string _className;
        private string _groupStr;
        private string _lessonName;
        private string _publisher;
        private string _author;
        private string _price;
        private string _shopUrl;
        private int _displayStartPage;
        private int _displayEndPage;
        private string _coverImageUrl;
        private bool _hasSolution;
        private string _bookFlipBookUrl;
        private ICommand _buyBookCommand;
        private ICommand _bookSelectedCommand;
        private int? _bookLetType;
        private List<PageModel> _bookPages;
        private PageModel _currentPage;
        private PageModel _nextPage;
        private PageModel _previousPage;
        private List<Models.Exam.TryingExamModel> _exams;
        private List<BookContent> _bookContents;
        private bool _isDownloaded;
        private bool _isFavorite;

        /// <summary>
        /// LiteDB stores BookId as the document's _id, so each book in a collection needs its own
        /// BookId.
        /// </summary>
        [BsonId]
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

        public int DisplayOrder
        {
            get => _displayOrder;
            set
            {
                if (_displayOrder == value) return;
                _displayOrder = value;
                RaisePropertyChanged(() => DisplayOrder);
            }
        }
        
        public string BookName
        {
            get => _bookName;
            set
            {
                if (_bookName == value) return;
                _bookName = value;
                RaisePropertyChanged(() => BookName);
            }
        }
        
        public string ClassName
        {
            get => _className;
            set
            {
                if (_className == value) return;
                _className = value;
                // Title is built from ClassName, so it is raised here too, or a bound title would
                // keep showing the old class name.
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => ClassName);
            }
        }
        
        public string GroupStr
        {
            get => _groupStr;
            set
            {
                if (_groupStr == value) return;
                _groupStr = value;
                RaisePropertyChanged(() => GroupStr);
            }
        }
        
        public string LessonName
        {
            get => _lessonName;
            set
            {
                if (_lessonName == value) return;
                _lessonName = value;
                // LessonName is the other half of Title, so it re-raises Title as well.
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => LessonName);
            }
        }
        
        /// <summary>
        /// A null part interpolates as empty text: ClassName "9" with LessonName null gives "9 - ".
        /// </summary>
        public string Title => $"{ClassName} - {LessonName}";
        
        public string Publisher
        {
            get => _publisher;
            set
            {
                if (_publisher == value) return;
                _publisher = value;
                RaisePropertyChanged(() => Publisher);
            }
        }
        
        public string Author
        {
            get => _author;
            set
            {
                if (_author == value) return;
                _author = value;
                RaisePropertyChanged(() => Author);
            }
        }
        
        public string Price
        {
            get => _price;
            set
            {
                if (_price == value) return;
                _price = value;
                RaisePropertyChanged(() => Price);
            }
        }
        
        public string ShopUrl
        {
            get => _shopUrl;
            set
            {
                if (_shopUrl == value) return;
                _shopUrl = value;
                RaisePropertyChanged(() => ShopUrl);
            }
        }
        
        public int DisplayStartPage
        {
            get => _displayStartPage;
            set
            {
                if (_displayStartPage == value) return;
                _displayStartPage = value;
                // DisplayPagesWarning is computed from both page bounds, so the setter of each
                // bound re-raises it.
                RaisePropertyChanged(() => DisplayPagesWarning);
                RaisePropertyChanged(() => DisplayStartPage);
            }
        }
        
        public int DisplayEndPage
        {
            get => _displayEndPage;
            set
            {
                if (_displayEndPage == value) return;
                _displayEndPage = value;
                RaisePropertyChanged(() => DisplayPagesWarning);
                RaisePropertyChanged(() => DisplayEndPage);
            }
        }
        
        public string CoverImageUrl
        {
            get => _coverImageUrl;
            set
            {
                if (_coverImageUrl == value) return;
                _coverImageUrl = value;
                RaisePropertyChanged(() => CoverImageUrl);
            }
        }
        
        public bool HasSolution
        {
            get => _hasSolution;
            set
            {
                if (_hasSolution == value) return;
                _hasSolution = value;
                RaisePropertyChanged(() => HasSolution);
            }
        }
        
        /// <summary>
        /// Recomputed on every read from DisplayStartPage and DisplayEndPage, since it has no field
        /// of its own.
        /// </summary>
        public string DisplayPagesWarning => this.T("bookmodel_warning_displayedbookpages", DisplayStartPage, DisplayEndPage);

        public string BookFlipBookUrl
        {
            get => _bookFlipBookUrl;
            set
            {
                if (_bookFlipBookUrl == value) return;
                _bookFlipBookUrl = value;
                // HasReview can turn true from a non-empty flip-book URL alone, so this setter
                // raises it.
                RaisePropertyChanged(() => HasReview);
                RaisePropertyChanged(() => BookFlipBookUrl);
            }
        }

        public ICommand BuyBookCommand
        {
            get => _buyBookCommand;
            set
            {
                if (Equals(_buyBookCommand, value)) return;
                _buyBookCommand = value;
                RaisePropertyChanged(() => BuyBookCommand);
            }
        }

        public ICommand BookSelectedCommand
        {
            get => _bookSelectedCommand;
            set
            {
                if (Equals(_bookSelectedCommand, value)) return;
                _bookSelectedCommand = value;
                RaisePropertyChanged(() => BookSelectedCommand);
            }
        }

        public int? BookLetType
        {
            get => _bookLetType;
            set
            {
                // Comparison on int? treats null == null as equal and skips notification, while
                // null against 0 counts as a change.
                if (_bookLetType == value) return;
                _bookLetType = value;
                RaisePropertyChanged(() => BookLetType);
            }
        }

        public List<PageModel> BookPages
        {
            get => _bookPages;
            set
            {
                // List<T> equality is by reference, so adding pages to the same list raises
                // nothing, and only a new list instance refreshes BookPages and HasReview;
                // SetProperty stores the value and raises BookPages itself.
                if (Equals(_bookPages, value)) return;
                SetProperty(ref _bookPages, value);
                RaisePropertyChanged(() => HasReview);
            }
        }

        /// <summary>
        /// HasPrev is false when PreviousPage is the same object as CurrentPage, including when
        /// both are null, and true when CurrentPage is set but PreviousPage is null; HasNext checks
        /// NextPage the same way.
        /// </summary>
        public bool HasPrev => CurrentPage != PreviousPage;
        public bool HasNext => CurrentPage != NextPage;
        public PageModel CurrentPage
        {
            get => _currentPage;
            set
            {
                if (Equals(_currentPage, value)) return;
                // Both flags read CurrentPage, so both are re-raised whenever it moves.
                SetProperty(ref _currentPage, value);
                RaisePropertyChanged(() => HasPrev);
                RaisePropertyChanged(() => HasNext);
            }
        }

        public PageModel NextPage
        {
            get => _nextPage;
            set
            {
                if (Equals(_nextPage, value)) return;
                SetProperty(ref _nextPage, value);
                RaisePropertyChanged(() => HasNext);
            }
        }

        public PageModel PreviousPage
        {
            get => _previousPage;
            set
            {
                if (Equals(_previousPage, value)) return;
                SetProperty(ref _previousPage, value);
                RaisePropertyChanged(() => HasPrev);
            }
        }
        
        /// <summary>
        /// A book with content never reports exams: 2 exams and 1 BookContent give false, which is
        /// why the BookContents setter raises HasExam as well.
        /// </summary>
        public bool HasExam => Exams != null && Exams.Any() && !HasBookContent;
        public List<Models.Exam.TryingExamModel> Exams
        {
            get => _exams;
            set
            {
                if (Equals(_exams, value)) return;
                // Only a new list instance notifies, and HasExam is raised because it reads this
                // list.
                _exams = value;
                RaisePropertyChanged(() => HasExam);
                RaisePropertyChanged(() => Exams);
            }
        }
        
        /// <summary>
        /// True only if some content item has a non-null, non-empty Tests collection; a null or
        /// empty BookContents gives false.
        /// </summary>
        public bool HasTest => BookContents != null && BookContents.Any(c => c.Tests != null && c.Tests.Any());
        public bool HasBookContent => BookContents != null && BookContents.Any();
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads as (pages non-null and non-empty) or URL
        /// non-empty: an empty page list with the URL "x" gives true.
        /// </summary>
        public bool HasReview => BookPages != null && BookPages.Any() || !string.IsNullOrEmpty(BookFlipBookUrl);
        
        public List<BookContent> BookContents
        {
            get => _bookContents;
            set
            {
                if (Equals(_bookContents, value)) return;
                _bookContents = value;
                // Three computed flags read BookContents, so each is raised here; as with
                // BookPages, changing the existing list in place raises none of them.
                RaisePropertyChanged(() => HasTest);
                RaisePropertyChanged(() => HasBookContent);
                RaisePropertyChanged(() => HasExam);
                RaisePropertyChanged(() => BookContents);
            }
        }

        public bool IsDownloaded
        {
            get => _isDownloaded;
            set
            {
                if (_isDownloaded == value) return;
                _isDownloaded = value;
                RaisePropertyChanged(() => IsDownloaded);
            }
        }
        
        public bool IsFavorite
        {
            get => _isFavorite;
            set
            {
                if (_isFavorite == value) return;
                _isFavorite = value;
                RaisePropertyChanged(() => IsFavorite);
            }
        }
    }
}
