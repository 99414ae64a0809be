/*
 * Lists the tests of one book's content and opens the detail, optical form or result view for any
 * of them. Prepare stores the book and content pair and gives every test the three opening
 * commands. Each of these commands loads the test again from the test service by id, attaches the
 * current Book and navigates to the matching view model. A "testcompleted" message copies the new
 * result id onto the matching tests and raises a change for BookContent. Prepare must run before
 * any command is used, since the commands read BookContent and Book.
 */
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmHelpers;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CalreRel.Core.ViewModels.Test
{
    public class TestListViewModel : BaseViewModel<Tuple<BookModel, BookContent>>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ITestService _testService;

        private BookModel book;
        private BookContent bookContent;

        /// <summary>
        /// Matches tests by Id, so every entry with that Id gets the new result id; if none match,
        /// nothing changes but the notification is still raised.
        /// </summary>
        private void OnTestCompletedMessage(TestCompletedMessage testCompleted)
        {
            var completedTest = testCompleted.Test;

            BookContent.Tests
                .Where(c => c.Id == completedTest.Id)
                .ForEach(c => c.TestResultId = completedTest.TestResultId);

            // Raised by hand because the items were changed in place, which never passes through
            // the BookContent setter.
            RaisePropertyChanged(() => BookContent);
        }

        public TestListViewModel(IMvxNavigationService navigationService, ITestService testService)
        {
            _navigationService = navigationService;
            _testService = testService;

            // Subscribe to the message service
            MessagingCenter.Subscribe<TestCompletedMessage>(this, "testcompleted",
                OnTestCompletedMessage, null);
        }

        public BookModel Book
        {
            get => book;
            set
            {
                if (Equals(book, value))
                    return;

                book = value;
                RaisePropertyChanged(() => Book);
            }
        }

        public BookContent BookContent
        {
            get => bookContent;
            set
            {
                if (Equals(bookContent, value))
                    return;

                bookContent = value;
                RaisePropertyChanged(() => BookContent);
            }
        }

        /// <summary>
        /// Item1 is the book and Item2 the content; BookContent.Tests is enumerated, so the content
        /// must carry a tests collection.
        /// </summary>
        public override void Prepare(Tuple<BookModel, BookContent> model)
        {
            Book = model.Item1;
            BookContent = model.Item2;

            foreach (var test in BookContent.Tests)
            {
                // Each read of these command properties builds a new Command, so each test gets
                // its own instance, all bound to this view model's service and Book.
                test.OpenTestDetailCommand = OpenTestDetailCommand;
                test.OpenTestOpticalFormCommand = OpenTestOpticalFormCommand;
                test.OpenTestResultCommand = OpenTestResultCommand;
            }
        }

        /// <summary>
        /// Navigates with the given test object as is, without loading it from the service.
        /// </summary>
        public ICommand TestSelectedCommand =>
            new Command<TestModel>(async (test) =>
                await _navigationService.Navigate<TestDetailViewModel, TestModel>(test));

        public ICommand OpenTestDetailCommand =>
            new Command<TestModel>(async (test) =>
            {
                // Loads the service's copy by id and sets Book on that copy, not on the list item.
                var result = await _testService.GetTestAsync(test.Id);

                result.Book = Book;
                await _navigationService.Navigate<TestDetailViewModel, TestModel>(result);
            });

        public ICommand OpenTestResultCommand =>
            new Command<TestModel>(async (test) =>
            {
                // Tests without a result id do nothing.
                if (test.TestResultId.HasValue)
                {
                    var result = await _testService.GetTestAsync(test.Id);
                    result.Book = Book;

                    // The continuation takes the finished result task and passes its Result,
                    // paired with the loaded test, to the result view model.
                    await _testService.GetTestResultAsync(test.TestResultId.Value)
                        .ContinueWith(next =>
                            _navigationService.Navigate<TestResultViewModel, Tuple<TestModel, Models.UserResult.UserTestResultModel>>(
                                new Tuple<TestModel, Models.UserResult.UserTestResultModel>(result, next.Result)));
                }
            });

        public ICommand OpenTestOpticalFormCommand =>
            new Command<TestModel>(async (test) =>
            {
                var result = await _testService.GetTestAsync(test.Id);

                // A null from the service leaves the page unchanged; otherwise question options
                // are built before navigating.
                if (result != null)
                {
                    result.CreateQuestionOptions();
                    result.Book = Book;

                    await _navigationService.Navigate<TestOpticalFormViewModel, TestModel>(result);
                }
            });

        /// <summary>
        /// Same steps as TestSelectedCommand.
        /// </summary>
        private async void OpenTestDetail(TestModel test)
        {
            await _navigationService.Navigate<TestDetailViewModel, TestModel>(test);
        }

        /// <summary>
        /// Same steps as OpenTestDetailCommand.
        /// </summary>
        private async void OpenTest(TestModel test)
        {
            var result = await _testService.GetTestAsync(test.Id);

            result.Book = Book;
            await _navigationService.Navigate<TestDetailViewModel, TestModel>(result);
        }

        /// <summary>
        /// Same steps as OpenTestResultCommand.
        /// </summary>
        private async void OpenTestResult(TestModel test)
        {
            if (test.TestResultId.HasValue)
            {
                var result = await _testService.GetTestAsync(test.Id);
                result.Book = Book;

                await _testService.GetTestResultAsync(test.TestResultId.Value)
                    .ContinueWith(next =>
                        _navigationService.Navigate<TestResultViewModel, Tuple<TestModel, Models.UserResult.UserTestResultModel>>(
                            new Tuple<TestModel, Models.UserResult.UserTestResultModel>(result, next.Result)));
            }
        }

        /// <summary>
        /// Same steps as OpenTestOpticalFormCommand.
        /// </summary>
        private async void OpenTestOpticalForm(TestModel test)
        {
            var result = await _testService.GetTestAsync(test.Id);

            if (result != null)
            {
                result.CreateQuestionOptions();
                result.Book = Book;

                await _navigationService.Navigate<TestOpticalFormViewModel, TestModel>(result);
            }
        }
    }
}
