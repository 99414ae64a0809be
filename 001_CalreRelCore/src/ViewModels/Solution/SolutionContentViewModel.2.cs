/*
 * Loads a book's solution contents and presents them as groups of tests, one group per content,
 * narrowing them as the user types a filter. Prepare stores the book, then Initialize starts
 * FetchContents in the background, which reads Book.BookId, so Prepare must run first.
 * FetchContents fills Contents and builds GroupedTests unfiltered. Each FilterString change runs
 * Search, which filters Contents and rebuilds GroupedTests with matching tests only. Picking a
 * test navigates to a preview and clears the selection. IsNotFound and IsRefreshing follow these
 * rebuilds for the view to bind to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Solution;
using CalreRel.Core.Services;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmHelpers;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Solution
{
    public class SolutionContentViewModel : BaseViewModel<BookModel>
    {
        public SolutionContentViewModel(IMvxNavigationService navigationService, IBookService booksService )
        {
            _navigationService = navigationService;
            _booksService = booksService;
        }

        BookModel _book;
        public BookModel Book
        {
            get { return _book; }
            set
            {
                if (Equals(_book, value)) return;

                _book = value;
                RaisePropertyChanged(() => Book);
            }
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so Book is already set when FetchContents
        /// reads Book.BookId.
        /// </summary>
        public override void Prepare(BookModel book)
        {
            Book = book;
        }

        /// <summary>
        /// Returns an already finished task so navigation is not held up by loading. The actual
        /// load runs inside an MvxNotifyTask that the view can bind to for progress or failure.
        /// </summary>
        public override Task Initialize()
        {
            LoadInitialDataTask = MvxNotifyTask.Create(FetchContents());
            return Task.FromResult(0);
        }

        #region 画面項目のプロパティ
        string _filterString;
        public string FilterString
        {
            get => _filterString;
            // The ordinal check skips a second search when the same text is assigned again. Any
            // real change runs Search synchronously on the caller's thread.
            set
            {
                if (String.Equals(_filterString, value, StringComparison.Ordinal))
                    return;

                this.SetProperty(ref _filterString, value, nameof(FilterString));

                // 検索
                Search();
            }
        }

        bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value) return;
                this.SetProperty(ref _isRefreshing, value, nameof(IsRefreshing));
            }
        }

        bool _isNotFound;
        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value)
                    return;

                this.SetProperty(ref _isNotFound, value, nameof(IsNotFound));
            }
        }
        #endregion

        MvxNotifyTask _loadInitialDataTask;
        public MvxNotifyTask LoadInitialDataTask
        {
            get { return _loadInitialDataTask; }
            private set
            {
                if (Equals(_loadInitialDataTask, value)) return;
                _loadInitialDataTask = value;
                RaisePropertyChanged(() => LoadInitialDataTask);
            }
        }

        SolutionTestModel _test;
        public SolutionTestModel Test
        {
            get => _test;
            // Works as a selection trigger: a non-null test runs TestSelectedCommand, then is
            // reset to null so the same item can be picked again. The nested set to null raises
            // change and stops at the null check.
            set
            {
                if (Equals(_test, value)) return;
                _test = value;
                RaisePropertyChanged(() => Test);

                if (_test == null) return;

                TestSelectedCommand.Execute(_test);

                Test = null;
            }
        }

        public ICommand TestSelectedCommand
        {
            // A new Command is built on every read of the property.
            get { return new Command<SolutionTestModel>(async model => await TestSelected(model)); }
        }

        async Task TestSelected(SolutionTestModel selectedTest)
        {
            // 選択されたテストのプレビュー
            await _navigationService.Navigate<SolutionPreviewViewModel, Tuple<int, int?>>(
                new Tuple<int, int?>(selectedTest.TestId, null));
        }


        ObservableCollection<Grouping<SolutionContentModel, SolutionTestModel>> _groupedTests;
        public ObservableCollection<Grouping<SolutionContentModel, SolutionTestModel>> GroupedTests
        {
            get { return _groupedTests; }
            set
            {
                if (Equals(_groupedTests, value))
                    return;

                this.SetProperty(ref _groupedTests, value, nameof(GroupedTests));

                // An empty or null collection shows the not-found state.
                IsNotFound = value == null || !value.Any();
            }
        }

        /// <summary>
        /// Does nothing until Contents has loaded. For the filter "abc 12" the terms are "abc" and
        /// "12", and a content is kept when both terms occur, case-insensitively, in the same
        /// field: its ContentName, its BcPage, or the TestName or TPage of one of its tests. A
        /// filter of only spaces yields an empty term array, and All over no terms is true, so
        /// everything is kept.
        /// </summary>
        void Search()
        {
            if (Contents == null) return;

            IsRefreshing = true;

            var filterTexts = string.IsNullOrEmpty(FilterString) ? null : FilterString.Split(new[] { ' ' },
                    StringSplitOptions.RemoveEmptyEntries);


            var filteredContents = filterTexts == null ? Contents :
                Contents.Where(c =>
                    filterTexts.All(f => CultureInfo.CurrentCulture.CompareInfo.IndexOf(c.ContentName, f, CompareOptions.IgnoreCase) >= 0)
                    || filterTexts.All(f => CultureInfo.CurrentCulture.CompareInfo.IndexOf(c.BcPage, f, CompareOptions.IgnoreCase) >= 0)
                    || c.Tests.Any(t => filterTexts.All(f => CultureInfo.CurrentCulture.CompareInfo.IndexOf(t.TestName, f, CompareOptions.IgnoreCase) >= 0))
                    || c.Tests.Any(t => filterTexts.All(f => CultureInfo.CurrentCulture.CompareInfo.IndexOf(t.TPage, f, CompareOptions.IgnoreCase) >= 0)))
                    .ToList();


            // Assigning an empty collection when nothing matches sets IsNotFound to true.
            if (filteredContents.Any())
                ToGroupedContents(filteredContents, filterTexts);
            else
                GroupedTests = new ObservableCollection<Grouping<SolutionContentModel, SolutionTestModel>>();


            IsRefreshing = false;
        }


        /// <summary>
        /// Groups are ordered by StartPage. With filter terms, each group keeps only tests matching
        /// by TestName or TPage, so a content matched only through ContentName or BcPage appears
        /// with no tests. IsRefreshing is set here but cleared only by the callers.
        /// </summary>
        void ToGroupedContents(IEnumerable<SolutionContentModel> contents, string[] filterTexts = null)
        {
            IsRefreshing = true;

            if (filterTexts != null)
            {
                var groupedContent =
                    (from content in contents.OrderBy(content => content.StartPage)
                     select new Grouping<SolutionContentModel, SolutionTestModel>(content, content.Tests.Where(
                         t => filterTexts.All(f => CultureInfo.CurrentCulture.CompareInfo.IndexOf(t.TestName, f, CompareOptions.IgnoreCase) >= 0)
                         || filterTexts.All(f => CultureInfo.CurrentCulture.CompareInfo.IndexOf(t.TPage, f, CompareOptions.IgnoreCase) >= 0)).ToList())).ToList();

                GroupedTests = new ObservableCollection<Grouping<SolutionContentModel, SolutionTestModel>>(groupedContent);
                return;
            }


            // Without terms each group holds all of its content's tests.
            var groupedContents = from content in contents.OrderBy(content => content.StartPage)
                                     select new Grouping<SolutionContentModel, SolutionTestModel>(content, content.Tests);

            GroupedTests = new ObservableCollection<Grouping<SolutionContentModel, SolutionTestModel>>(groupedContents);
        }



    List<SolutionContentModel> _contents;
    public List<SolutionContentModel> Contents
    {
        get { return _contents; }
        set
        {
            if (Equals(_contents, value)) return;
            _contents = value;
            RaisePropertyChanged(() => Contents);
        }
    }


    /// <summary>
    /// Lets the view reload the contents, for example on pull-to-refresh.
    /// </summary>
    public ICommand FetchContentsCommand
    {
        get { return new Command(async () => { await FetchContents(); }); }
    }

    /// <summary>
    /// Replaces Contents and regroups without the current FilterString, so any active filter is not
    /// reapplied after a reload.
    /// </summary>
    async Task FetchContents()
    {
        Contents = await _booksService.GetSolutionBookContentAsync(Book.BookId);

        ToGroupedContents(Contents);

        IsRefreshing = false;
    }





    }
}
