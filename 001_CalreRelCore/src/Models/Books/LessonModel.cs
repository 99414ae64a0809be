/*
 * Bindable grouping of books under a lesson name, where each setter skips an equal value and
 * raises change only for its own property.
 */
using System.Collections.Generic;
using CalreRel.Core.ViewModels;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Models.Books
{
    public class LessonModel : BaseViewModel
    {
        private string _name;
        private List<BookModel> _books;

        public string Name
        {
            get => _name;
            set
            {
                if (_name == value) return;
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }
        
        public List<BookModel> Books
        {
            get => _books;
            set
            {
                // The comparison is by reference, so changing the contents of the same list raises
                // nothing; assign a new list to update the view.
                if (Equals(_books, value)) return;
                _books = value;
                RaisePropertyChanged(() => Books);
            }
        }
    }
}
