/*
 * Loads a book's solution contents, pairs each content entry with its tests for a grouped list,
 * filters that list by free text or page number, and opens a question picker when a test is
 * picked. Prepare stores the book, then Initialize starts FetchContents, which fills Contents and
 * builds GroupedTests from it. Changing FilterString runs Search over the cached Contents and
 * rebuilds GroupedTests. Setting GroupedTests also updates IsNotFound. Picking a test through the
 * Test property runs TestSelectedCommand and then clears Test.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmHelpers;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Solution
{
    public class SolutionContentViewModel : BaseViewModel<BookModel>
    {
        readonly IMvxNavigationService _navigationService;
        readonly IBookService _booksService;

        /// <summary>
        /// Set in Prepare. FetchContents reads BookId from it and TestSelected reads BookLetType
        /// from it, so it must be set before Initialize starts the fetch.
        /// </summary>
        BookModel _book;
        string _filterString;
        bool _isRefreshing;
        bool _isNotFound;
        MvxNotifyTask _loadInitialDataTask;
        SolutionTestModel _test;
        ObservableCollection<Grouping<SolutionContentModel, SolutionTestModel>> _groupedTests;
        List<SolutionContentModel> _contents;

        public SolutionContentViewModel(IMvxNavigationService navigationService, IBookService booksService)
        {
            _navigationService = navigationService;
            _booksService = booksService;
        }

        public BookModel Book
        {
            get => _book;
            set
            {
                if (Equals(_book, value))
                {
                    return;
                }

                _book = value;
                RaisePropertyChanged(() => Book);
            }
        }

        public override void Prepare(BookModel book)
        {
            Book = book;
        }

        #region -- Overrides --

        public override Task Initialize()
        {
            // The fetch is not awaited here, so Initialize finishes at once. The view can bind to
            // LoadInitialDataTask to follow the loading state and any fault.
            LoadInitialDataTask = MvxNotifyTask.Create(FetchContents());
            return Task.FromResult(0);
        }

        #endregion

        #region -- Public properties --

        public string FilterString
        {
            get => _filterString;
            set
            {
                if (string.Equals(_filterString, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref _filterString, value);
                // Search runs after the new text is stored, so it filters on the new value.
                Search();
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                {
                    return;
                }

                SetProperty(ref _isRefreshing, value);
            }
        }

        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value)
                {
                    return;
                }

                SetProperty(ref _isNotFound, value);
            }
        }

        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                if (Equals(_loadInitialDataTask, value))
                {
                    return;
                }

                _loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }

        public SolutionTestModel Test
        {
            get => _test;
            set
            {
                if (Equals(_test, value))
                {
                    return;
                }

                _test = value;
                RaisePropertyChanged(() => Test);
                // Setting Test to null below re-enters this setter, which stops here. Clearing the
                // selection also lets the same test be picked again.
                if (_test == null)
                {
                    return;
                }

                TestSelectedCommand.Execute(_test);
                Test = null;
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command.
        /// </summary>
        public ICommand TestSelectedCommand =>
            new Command<SolutionTestModel>(async model => await TestSelected(model));

        async Task TestSelected(SolutionTestModel selectedTest)
        {
            // Copies the book's BookLetType onto the test, so the question picker receives it
            // along with the test.
            selectedTest.BookLetType = Book.BookLetType;
            await _navigationService.Navigate<QuestionPickerViewModel, SolutionTestModel>(selectedTest);
        }

        public ObservableCollection<Grouping<SolutionContentModel, SolutionTestModel>> GroupedTests
        {
            get => _groupedTests;
            set
            {
                if (Equals(_groupedTests, value))
                {
                    return;
                }

                SetProperty(ref _groupedTests, value);
                // True for a null or an empty collection, for example after a search that matches
                // nothing.
                IsNotFound = value == null || !value.Any();
            }
        }

        void Search()
        {
            IsRefreshing = true;

            // With no contents loaded yet, nothing is filtered and GroupedTests keeps its current
            // value.
            if (Contents == null)
            {
                return;
            }

            if (!Contents.Any())
            {
                return;
            }

            // Splits on spaces and drops empty entries, so "Unit  3" gives ["Unit", "3"]. A filter
            // of only spaces gives an empty array, and All on an empty array is true, so every
            // content then matches.
            var filterTexts = string.IsNullOrEmpty(FilterString) ? null :
                FilterString.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

            // A content matches if its name contains every word, ignoring case in the current
            // culture. It also matches if the whole filter equals its StartPage, if any test name
            // contains every word, or if any test's StartPage equals the whole filter. With filter
            // "12", a content whose StartPage is 12 matches, and so does one named "Chapter 12". A
            // matching content keeps all of its tests.
            var contents = filterTexts == null ? Contents :
                Contents.Where(c => filterTexts.All(f => System.Globalization.CultureInfo.CurrentCulture.CompareInfo.IndexOf(c.ContentName, f, System.Globalization.CompareOptions.IgnoreCase) >= 0)
                                                || (c.StartPage.HasValue && FilterString == c.StartPage.Value.ToString())
                                                || c.Tests.Any(t => filterTexts.All(f => System.Globalization.CultureInfo.CurrentCulture.CompareInfo.IndexOf(t.TestName, f, System.Globalization.CompareOptions.IgnoreCase) >= 0))
                                                      || c.Tests.Any(t => (t.StartPage.HasValue) && (FilterString == t.StartPage.Value.ToString()))
                ).ToList();

            if (contents.Any())
            {
                ToGroupedContents(contents);
            }
            else
            {
                GroupedTests = new ObservableCollection<Grouping<SolutionContentModel, SolutionTestModel>>();
            }

            IsRefreshing = false;
        }

        void ToGroupedContents(IEnumerable<SolutionContentModel> contents)
        {
            try
            {
                IsRefreshing = true;
                // OrderBy on the nullable StartPage puts entries with no page first. Each group
                // uses the content as its key and the content's full Tests list as its items.
                var source = contents.OrderBy(content => content.StartPage)
                                     .Select(content =>
                                             new Grouping<SolutionContentModel, SolutionTestModel>(
                                                content,
                                                content.Tests));
                GroupedTests = new ObservableCollection<Grouping<SolutionContentModel, SolutionTestModel>>(source);
            }
            catch (Exception)
            {
                // Any exception while ordering or grouping leaves an empty list, which also sets
                // IsNotFound to true.
                GroupedTests = new ObservableCollection<Grouping<SolutionContentModel, SolutionTestModel>>();
            }
        }

        public List<SolutionContentModel> Contents
        {
            get => _contents;
            set
            {
                if (Equals(_contents, value))
                {
                    return;
                }

                _contents = value;
                RaisePropertyChanged(() => Contents);
            }
        }

        public ICommand FetchContentsCommand =>
            new Command(async () => await FetchContents());

        async Task FetchContents()
        {
            await Task.Delay(100);
            // Replaces Contents with the service result for Book.BookId. The list is regrouped in
            // full, without reapplying the current FilterString. If the result is null, OrderBy
            // throws inside ToGroupedContents, and GroupedTests becomes empty.
            Contents = await _booksService.GetSolutionBookContentAsync(Book.BookId);
            ToGroupedContents(Contents);
            IsRefreshing = false;
        }
        #endregion
    }
}
