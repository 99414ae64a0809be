/*
 * Holds one smart book's catalogue fields, its pages and questions, and the current page with its
 * neighbours, and raises a change notification from every setter so bound views refresh. Each
 * setter returns early when the value is unchanged, so repeated assignments stay silent. BookId is
 * marked as the LiteDB document id. Title and the two navigation flags have no backing field; they
 * are derived on read and are announced by the setters of the properties they depend on.
 */
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.SmartBook;
using CalreRel.Core.ViewModels;
using LiteDB;
using System;
using System.Collections.Generic;

namespace CalreRel.Core.Models.SmartBook
{
    public class SmartBookModel : BaseViewModel
    {
        private int _bookId;
        private int _displayOrder;
        private string _bookName;
        private string _className;
        private string _groupStr;
        private string _lessonName;
        private string _coverImageUrl;
        private int? _bookLetType;
        private List<PageModel> _bookPages;
        private List<DbQuestion> _questions;
        private PageModel _currentPage;
        private PageModel _nextPage;
        private PageModel _previousPage;
        private bool _isDownloaded;
        private bool _isFavorite;

        /// <summary>
        /// LiteDB stores and looks up this document by BookId, so the value must be unique within
        /// its collection.
        /// </summary>
        [BsonId]
        public int BookId
        {
            get => _bookId;
            set
            {
                if (_bookId == value)
                    return;

                _bookId = value;
                RaisePropertyChanged(nameof(BookId));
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
                RaisePropertyChanged(nameof(DisplayOrder));
            }
        }

        public string BookName
        {
            get => _bookName;
            set
            {
                // Ordinal comparison is case-sensitive, so changing "Math" to "math" still
                // notifies.
                if (string.Equals(_bookName, value, StringComparison.Ordinal))
                    return;

                _bookName = value;
                RaisePropertyChanged(nameof(BookName));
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
                // Title is built from ClassName, so its notification is raised here alongside
                // ClassName's own.
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(ClassName));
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
                RaisePropertyChanged(nameof(GroupStr));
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
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(LessonName));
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
                RaisePropertyChanged(nameof(CoverImageUrl));
            }
        }

        public string Title
        {
            // Composed on each read: ClassName "9" and LessonName "Physics" give "9 - Physics",
            // and a null part leaves only the separator beside the other.
            get => $"{ClassName} - {LessonName}";
        }


        public int? BookLetType
        {
            get => _bookLetType;
            set
            {
                // Nullable comparison treats two nulls as equal but null and 0 as different, so
                // moving from null to 0 notifies.
                if (_bookLetType == value)
                    return;

                _bookLetType = value;
                RaisePropertyChanged(nameof(BookLetType));
            }
        }



        public List<PageModel> BookPages
        {
            get => _bookPages;
            set
            {
                // Equals on lists compares references, so only assigning another list instance
                // notifies; adding or removing pages in place does not.
                if (Equals(_bookPages, value))
                {
                    return;
                }

                _bookPages = value;
                RaisePropertyChanged();
            }
        }

        public List<DbQuestion> Questions
        {
            get => _questions;
            set
            {
                if (Equals(_questions, value))
                {
                    return;
                }

                _questions = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// HasPrev is false only when PreviousPage and CurrentPage compare equal under !=,
        /// including when both are null. HasNext works the same way with NextPage, so setting a
        /// neighbour to the current page turns its flag off.
        /// </summary>
        public bool HasPrev => CurrentPage != PreviousPage;
        public bool HasNext => CurrentPage != NextPage;

        public PageModel CurrentPage
        {
            get => _currentPage;
            set
            {
                if (Equals(_currentPage, value))
                {
                    return;
                }

                // Changing the current page can change both comparisons, so both flags are
                // re-announced.
                _currentPage = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(HasPrev));
                RaisePropertyChanged(nameof(HasNext));
            }
        }

        public PageModel NextPage
        {
            get => _nextPage;
            set
            {
                if (Equals(_nextPage, value))
                {
                    return;
                }

                // Only HasNext depends on NextPage, so HasPrev is not raised here; PreviousPage
                // mirrors this for HasPrev.
                _nextPage = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(HasNext));
            }
        }

        public PageModel PreviousPage
        {
            get => _previousPage;
            set
            {
                if (Equals(_previousPage, value))
                {
                    return;
                }

                _previousPage = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(HasPrev));
            }
        }


        /// <summary>
        /// These are plain flags with no derived dependents, so each raises only its own name.
        /// </summary>
        public bool IsDownloaded
        {
            get => _isDownloaded;
            set
            {
                if (_isDownloaded == value)
                    return;

                _isDownloaded = value;
                RaisePropertyChanged(nameof(IsDownloaded));
            }
        }

        public bool IsFavorite
        {
            get => _isFavorite;
            set
            {
                if (_isFavorite == value)
                    return;

                _isFavorite = value;
                RaisePropertyChanged(nameof(IsFavorite));
            }
        }
    }
}
