/*
 * Bindable lesson with a name and its list of books; each setter skips a value equal to the
 * current one and otherwise raises a change notification.
 */
using System;
using System.Collections.Generic;
using CalreRel.Core.ViewModels;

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
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public List<BookModel> Books
        {
            get => _books;
            set
            {
                // Equality is by reference, so changing the items of the existing list raises
                // nothing; assign a new list to notify.
                if (Equals(_books, value))
                    return;

                _books = value;
                RaisePropertyChanged(() => Books);
            }
        }
    }
}
