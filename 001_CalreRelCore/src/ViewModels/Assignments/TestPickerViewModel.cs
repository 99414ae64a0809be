/*
 * A screen for choosing a test in three steps: a book, then a section of that book, then a test in
 * that section. Initialize starts loading the books. Choosing a book clears the section and tests
 * and then loads that book's sections. Choosing a section loads its tests into AllTests and copies
 * them into Tests. Filter text narrows Tests to the entries containing every typed word. Picking a
 * test stamps a book-section-test label on it and closes the screen with that test as the result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Services.Interfaces;
using Xamarin.Forms;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace CalreRel.Core.ViewModels.Assignments
{
    /// <summary>
    /// The navigation result is the picked SelectListItem; closing through CloseCommand returns no
    /// test.
    /// </summary>
    public class TestPickerViewModel : BaseViewModel<bool, SelectListItem>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IBookService _bookService;

        private string _filterString;
        private bool _isRefreshing;
        private bool _isNotFound;
        private SelectListItem _test;
        /// <summary>
        /// Filtered view shown to the user, rebuilt from _allTests by Search.
        /// </summary>
        private List<SelectListItem> _tests;
        /// <summary>
        /// Full test list for the current section; the source that Search filters from.
        /// </summary>
        private ObservableCollection<SelectListItem> _allTests;
        private MvxNotifyTask _loadInitialDataTask;
        private ObservableCollection<SelectListItem> _books;
        private SelectListItem _selectedBook;
        private bool _bookContetPickerEnabled;
        private SelectListItem _selectedBookContent;
        private ObservableCollection<SelectListItem> _bookContents;
        private bool _testPickerEnabled;

        public TestPickerViewModel(IMvxNavigationService navigationService, IBookService bookService)
        {
            _navigationService = navigationService;
            _bookService = bookService;
        }

        public override void Prepare(bool parameter)
        {

        }

        public string FilterString
        {
            get => _filterString;
            set
            {
                // The ordinal check means only a real change in the text reruns Search.
                if (string.Equals(_filterString, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _filterString, value);
                Search();
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                    return;

                SetProperty(ref _isRefreshing, value);
            }
        }

        /// <summary>
        /// Runs synchronously, so IsRefreshing turns true and back to false within one call. With
        /// no test list, or an empty one, it returns early and leaves Tests unchanged.
        /// </summary>
        void Search()
        {
            IsRefreshing = true;

            if (AllTests == null)
            {
                IsRefreshing = false;
                return;
            }

            if (!AllTests.Any())
            {
                IsRefreshing = false;
                return;
            }

            // For example, "alg 2" splits into "alg" and "2", so "Algebra Test 2" is kept and
            // "Algebra 1" is dropped. Each word is matched case-insensitively under the current
            // culture, and repeated spaces yield no empty words.
            var filterTexts = string.IsNullOrEmpty(FilterString)
                ? null
                : FilterString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            Tests = filterTexts == null
                ? AllTests.ToList()
                : AllTests.Where(c => filterTexts.All(f => CultureInfo.CurrentCulture.CompareInfo
                      .IndexOf(c.Text, f, CompareOptions.IgnoreCase) >= 0)).ToList();

            IsRefreshing = false;
        }

        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value)
                    return;

                SetProperty(ref _isNotFound, value);
            }
        }

        public SelectListItem Test
        {
            get => _test;
            set
            {
                // Both values null, or the same reference, counts as no change, so setting null
                // twice does not fire the command.
                if (Equals(_test, value))
                    return;

                _test = value;
                RaisePropertyChanged(() => Test);

                if (_test == null) return;
                // The command closes the screen with the picked test.
                TestSelectedCommand.Execute(_test);
                // Setting Test back to null re-enters this setter, which raises the change and
                // stops at the null check. This leaves the picker blank, so picking the same item
                // again is a real change.
                Test = null;
            }
        }

        public ICommand TestSelectedCommand
        {
            get
            {
                // A new Command is built on each read. The label needs SelectedBook and
                // SelectedBookContent to be set, which holds because tests load only after a
                // section is chosen. For example, "Book A - Unit 3 - Quiz 1".
                return new Command<SelectListItem>(async test =>
                {
                    test.Definition =
                        $"{SelectedBook.Text} - {SelectedBookContent.Text} - {test.Text}";
                    await _navigationService.Close(this, test);
                });
            }
        }

        public List<SelectListItem> Tests
        {
            get => _tests;
            set
            {
                if (Equals(_tests, value))
                    return;

                SetProperty(ref _tests, value);
                // IsNotFound is true for both a null list and an empty one, so clearing Tests on a
                // book change also sets it.
                IsNotFound = (value == null || !value.Any());
            }
        }

        public ObservableCollection<SelectListItem> AllTests
        {
            get => _allTests;
            set
            {
                if (Equals(_allTests, value))
                    return;

                _allTests = value;
                RaisePropertyChanged(() => AllTests);
            }
        }

        /// <summary>
        /// Returns a finished task at once. Loading continues in LoadInitialDataTask, whose state
        /// the view can bind to.
        /// </summary>
        public override Task Initialize()
        {
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);

            return Task.FromResult(0);
        }

        public ICommand CloseCommand => new Command(async () => await _navigationService.Close(this));


        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                if (Equals(_loadInitialDataTask, value))
                    return;

                _loadInitialDataTask = value;

                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }

        async Task LoadInitialData()
        {
            // Both downstream pickers stay disabled until a book and then a section have been
            // chosen.
            BookContentPickerEnabled = false;
            TestPickerEnabled = false;
            Books = await _bookService.GetBooksSelectList();
        }

        public ObservableCollection<SelectListItem> Books
        {
            get => _books;
            set
            {
                if (Equals(_books, value))
                    return;

                SetProperty(ref _books, value);
            }
        }

        public SelectListItem SelectedBook
        {
            get => _selectedBook;
            set
            {
                if (Equals(_selectedBook, value))
                    return;

                SetProperty(ref _selectedBook, value);
                // The backing field is written directly so that the SelectedBookContent setter,
                // and its test load, do not run. The change event is raised by hand instead.
                _selectedBookContent = null;
                RaisePropertyChanged(() => SelectedBookContent);
                TestPickerEnabled = false;
                AllTests = null;
                Tests = null;
                BookContentPickerEnabled = false;
                // GetBookContents runs in an MvxNotifyTask so the setter returns while loading still
                // runs; the section picker is enabled only once its list arrives.
                MvxNotifyTask.Create(GetBookContents);
            }
        }

        async Task GetBookContents()
        {
            // Reads SelectedBook when it runs. If the book changes again before a load finishes,
            // each load assigns BookContents as it completes.
            BookContents = await _bookService.GetBookContentsSelectList(SelectedBook.IntValue);
            BookContentPickerEnabled = true;
        }

        public bool BookContentPickerEnabled
        {
            get => _bookContetPickerEnabled;
            set
            {
                if (_bookContetPickerEnabled == value)
                    return;

                SetProperty(ref _bookContetPickerEnabled, value);
            }
        }

        public SelectListItem SelectedBookContent
        {
            get => _selectedBookContent;
            set
            {
                if (Equals(_selectedBookContent, value))
                    return;

                SetProperty(ref _selectedBookContent, value);
                // GetTests runs in an MvxNotifyTask too, and the test picker is enabled only once
                // the tests are loaded.
                TestPickerEnabled = false;
                MvxNotifyTask.Create(GetTests);
            }
        }

        public ObservableCollection<SelectListItem> BookContents
        {
            get => _bookContents;
            set
            {
                if (Equals(_bookContents, value))
                    return;

                SetProperty(ref _bookContents, value);
            }
        }

        async Task GetTests()
        {
            // Replaces AllTests. Tests then starts as a full copy and ignores any current
            // FilterString until that text changes.
            AllTests = await _bookService.GetTestsSelectList(SelectedBookContent.IntValue);
            Tests = AllTests.ToList();
            // The test picker is enabled only after both lists are assigned. This means Test
            // selection can't happen against a stale list.
            TestPickerEnabled = true;
        }

        public bool TestPickerEnabled
        {
            get => _testPickerEnabled;
            set
            {
                if (_testPickerEnabled == value)
                    return;

                SetProperty(ref _testPickerEnabled, value);
            }
        }
    }
}
