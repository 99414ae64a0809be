/*
 * Holds one book's details for binding. Each setter skips a value equal to the current one and
 * otherwise raises a change notification through the base class's RaisePropertyChanged or
 * SetProperty. Title, DisplayPagesWarning, HasPrev, HasNext and the Has* content checks have no
 * backing fields and are computed on every read, so each setter whose value feeds one also raises
 * that computed property. Page navigation uses three separate page references beside the BookPages
 * list. Exam and content availability are derived from the Exams and BookContents lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.Test;
using CalreRel.Core.ViewModels;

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
        private ICommand _buyBookCommand;
        private ICommand _bookSelectedCommand;
        /// <summary>
        /// The page list and the current, next and previous references are set independently, and
        /// nothing in this class checks that the references point into BookPages.
        /// </summary>
        private List<PageModel> _bookPages;
        private PageModel _currentPage;
        private PageModel _nextPage;
        private PageModel _previousPage;
        private List<TryingExamModel> _exams;
        private List<BookContent> _bookContents;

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

        public int DisplayOrder
        {
            get => _displayOrder;
            set
            {
                if (_displayOrder == value)
                    return;

                _displayOrder = value;
                RaisePropertyChanged(() => DisplayOrder);
            }
        }

        public string BookName
        {
            get => _bookName;
            set
            {
                // Ordinal comparison means a change of letter case alone counts as a new value and
                // raises a notification.
                if (string.Equals(_bookName, value, StringComparison.Ordinal))
                    return;

                _bookName = value;
                RaisePropertyChanged(() => BookName);
            }
        }

        public string ClassName
        {
            get => _className;
            set
            {
                if (string.Equals(_className, value, StringComparison.Ordinal))
                    return;

                _className = value;
                // Title has no field of its own, so the setters of both parts it reads must raise
                // it, or bound views keep showing the old text.
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => ClassName);
            }
        }

        public string GroupStr
        {
            get => _groupStr;
            set
            {
                if (string.Equals(_groupStr, value, StringComparison.Ordinal))
                    return;

                _groupStr = value;
                RaisePropertyChanged(() => GroupStr);
            }
        }

        public string LessonName
        {
            get => _lessonName;
            set
            {
                if (string.Equals(_lessonName, value, StringComparison.Ordinal))
                    return;

                _lessonName = value;
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => LessonName);
            }
        }

        /// <summary>
        /// With ClassName "Math" and LessonName null this reads "Math - ", because interpolation
        /// turns null into an empty string; with both parts null it reads " - ".
        /// </summary>
        public string Title => $"{ClassName} - {LessonName}";

        public string Publisher
        {
            get => _publisher;
            set
            {
                if (string.Equals(_publisher, value, StringComparison.Ordinal))
                    return;

                _publisher = value;
                RaisePropertyChanged(() => Publisher);
            }
        }

        public string Author
        {
            get => _author;
            set
            {
                if (string.Equals(_author, value, StringComparison.Ordinal))
                    return;

                _author = value;
                RaisePropertyChanged(() => Author);
            }
        }

        public string Price
        {
            get => _price;
            set
            {
                if (string.Equals(_price, value, StringComparison.Ordinal))
                    return;

                _price = value;
                RaisePropertyChanged(() => Price);
            }
        }

        public string ShopUrl
        {
            get => _shopUrl;
            set
            {
                if (string.Equals(_shopUrl, value, StringComparison.Ordinal))
                    return;

                _shopUrl = value;
                RaisePropertyChanged(() => ShopUrl);
            }
        }

        public int DisplayStartPage
        {
            get => _displayStartPage;
            set
            {
                if (_displayStartPage == value)
                    return;

                _displayStartPage = value;
                // DisplayPagesWarning is built from both page numbers, so both page setters raise
                // it; setting the start to 5 and then the end to 20 raises it twice.
                RaisePropertyChanged(() => DisplayPagesWarning);
                RaisePropertyChanged(() => DisplayStartPage);
            }
        }

        public int DisplayEndPage
        {
            get => _displayEndPage;
            set
            {
                if (_displayEndPage == value)
                    return;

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
                if (string.Equals(_coverImageUrl, value, StringComparison.Ordinal))
                    return;

                _coverImageUrl = value;
                RaisePropertyChanged(() => CoverImageUrl);
            }
        }

        public bool HasSolution
        {
            get => _hasSolution;
            set
            {
                if (_hasSolution == value)
                    return;

                _hasSolution = value;
                RaisePropertyChanged(() => HasSolution);
            }
        }

        /// <summary>
        /// Computed on every read by passing the key and both display page numbers to T; nothing
        /// here checks that the start page is at most the end page.
        /// </summary>
        public string DisplayPagesWarning => T("bookmodel_warning_displayedbookpages", DisplayStartPage, DisplayEndPage);

        public ICommand BuyBookCommand
        {
            get => _buyBookCommand;
            set
            {
                if (Equals(_buyBookCommand, value))
                    return;

                _buyBookCommand = value;
                RaisePropertyChanged(() => BuyBookCommand);
            }
        }

        public ICommand BookSelectedCommand
        {
            get => _bookSelectedCommand;
            set
            {
                if (Equals(_bookSelectedCommand, value))
                    return;

                _bookSelectedCommand = value;
                RaisePropertyChanged(() => BookSelectedCommand);
            }
        }

        public List<PageModel> BookPages
        {
            get { return _bookPages; }
            set
            {
                // List equality here is by reference, so adding or removing items in the existing
                // list raises nothing; assigning a new list, even one with the same items, raises
                // both BookPages and HasReview.
                if (Equals(_bookPages, value))
                    return;

                SetProperty(ref _bookPages, value, nameof(BookPages));
                // HasReview reads BookPages, so it is raised only after the new list is stored,
                // letting listeners see the updated value.
                RaisePropertyChanged(() => HasReview);

            }
        }

        /// <summary>
        /// False when CurrentPage and PreviousPage hold the same page object, including when both
        /// are null; with no pages assigned, HasPrev and HasNext are both false.
        /// </summary>
        public bool HasPrev => CurrentPage != PreviousPage;

        public bool HasNext => CurrentPage != NextPage;

        public PageModel CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (Equals(_currentPage, value))
                    return;

                SetProperty(ref _currentPage, value, nameof(CurrentPage));
                // CurrentPage is compared with both neighbours, so both flags are raised here; the
                // NextPage and PreviousPage setters each raise only the flag they feed.
                RaisePropertyChanged(() => HasPrev);
                RaisePropertyChanged(() => HasNext);
            }
        }

        public PageModel NextPage
        {
            get { return _nextPage; }
            set
            {
                if (Equals(_nextPage, value))
                    return;

                SetProperty(ref _nextPage, value, nameof(NextPage));
                RaisePropertyChanged(() => HasNext);
            }
        }

        public PageModel PreviousPage
        {
            get { return _previousPage; }
            set
            {
                if (Equals(_previousPage, value))
                    return;

                SetProperty(ref _previousPage, value, nameof(PreviousPage));
                RaisePropertyChanged(() => HasPrev);
            }
        }

        /// <summary>
        /// True only when Exams has at least one item and BookContents is null or empty; for
        /// example, two exams plus one content entry give false, and null Exams gives false.
        /// </summary>
        public bool HasExam => (Exams?.Any() ?? false) && !HasBookContent;

        public List<TryingExamModel> Exams
        {
            get => _exams;
            set
            {
                if (Equals(_exams, value))
                    return;

                _exams = value;
                RaisePropertyChanged(() => HasExam);
                RaisePropertyChanged(() => Exams);
            }
        }

        /// <summary>
        /// Null BookContents, or contents whose Tests are all null or empty, give false; a single
        /// content entry holding one test gives true.
        /// </summary>
        public bool HasTest => BookContents?.Any(c => c.Tests != null && c.Tests.Any()) ?? false;

        public bool HasBookContent { get => BookContents?.Any() ?? false; }

        public bool HasReview => BookPages?.Any() ?? false;

        public List<BookContent> BookContents
        {
            get => _bookContents;
            set
            {
                if (Equals(_bookContents, value))
                    return;

                _bookContents = value;
                RaisePropertyChanged(() => HasTest);
                RaisePropertyChanged(() => HasBookContent);
                // HasExam also reads BookContents, so it is raised here as well as in the Exams
                // setter; without this line HasExam would stay stale when contents arrive after
                // exams.
                RaisePropertyChanged(() => HasExam);
                RaisePropertyChanged(() => BookContents);
            }
        }
    }
}
