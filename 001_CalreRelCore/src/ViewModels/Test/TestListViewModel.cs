/*
 * Shows the tests of one book section and sends each test to the question picker, result, optical
 * form or in-app solve screens. Prepare stores the book and section and gives every test in the
 * section its own copies of three commands, so each list item can call them with itself as the
 * parameter. Most paths fetch the full test through ITestService and attach the current Book
 * before navigating. Opening the optical form also listens for a "testcompleted" message, so a
 * finished test's result id is written back into the list and the binding refreshes.
 */
using CalreRel.Core.AppContext;
using CalreRel.Core.Enums;
using CalreRel.Core.Helpers;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Models.UserResult;
using CalreRel.Core.Services.Implementations;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Solution;
using CalreRel.Core.AppContext;
using CalreRel.Core.Enums;
using MvvmCross.Commands;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Navigation;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Solution;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Device = Xamarin.Forms.Device;
using TestModel = CalreRel.Core.Models.Test.TestModel;

namespace CalreRel.Core.ViewModels.Test
{
    /// <summary>
    /// The navigation parameter pairs the book with one of its content sections. Prepare must run
    /// before any command reads Book or BookContent.
    /// </summary>
    public class TestListViewModel : BaseViewModel<Tuple<BookModel, Models.Books.BookContent>>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ITestService _testService;
        private readonly IWorkContext _workContext;

        public TestListViewModel(IMvxNavigationService navigationService,
            ITestService testService,
            IWorkContext workContext)
        {
            _navigationService = navigationService;
            _testService = testService;
            _workContext = workContext;
        }

        private BookModel _book;
        public BookModel Book
        {
            get => _book;
            set
            {
                // The equality check stops a change notification when the same value is assigned
                // again.
                if (Equals(_book, value))
                    return;
                _book = value;
                RaisePropertyChanged(() => Book);

                
            }
        }
        private Models.Books.BookContent _bookContent;

        public Models.Books.BookContent BookContent
        {
            get => _bookContent;
            set
            {
                if (Equals(_bookContent, value))
                    return;
                _bookContent = value;
                RaisePropertyChanged(() => BookContent);

                
            }
        }

        /// <summary>
        /// Item1 becomes Book and Item2 becomes BookContent. BookContent.Tests must not be null,
        /// because the loop reads it directly.
        /// </summary>
        public override void Prepare(Tuple<BookModel, Models.Books.BookContent> model)
        {
            Book = model.Item1;
            BookContent = model.Item2;
            
            foreach (TestModel test in BookContent.Tests)
            {
                // Each command getter builds a new Command on every read, so each test gets
                // separate instances bound to this view model.
                test.OpenTestDetailCommand = OpenTestDetailCommand;
                test.OpenTestOpticalFormCommand = OpenTestOpticalFormCommand;
                test.OpenTestResultCommand = OpenTestResultCommand;
            }
        }

        public ICommand TestSelectedCommand
        {
            get
            {
                return new Command<TestModel>(async (TestModel test) => {
                    // Navigates with the list's own test model and does not fetch the test from
                    // the service first.
                    await _navigationService.Navigate<TestDetailViewModel,TestModel>(test);
                });
            }
        }
        public ICommand OpenTestDetailCommand
        {
            get
            {
                return new Command<TestModel>(async (TestModel test) => {

                    // Only the title, start page and id are carried to the question picker.
                    var solutionTest = new SolutionTestModel
                    {
                        TestName = test.Title,
                        
                        StartPage = test.StartPageNumber,
                        TestId = test.Id,
                        
                    };
                    // The loading dialog stays up until the using block ends, which is after the
                    // awaited navigation returns.
                    using (UserDialogs.Instance.Loading("Yükleniyor",null,null,true, MaskType.Gradient))
                    {
                        await _navigationService.Navigate<QuestionPickerViewModel, SolutionTestModel>(solutionTest);

                    }
                });
            }
        }

        public ICommand OpenTestResultCommand
        {
            get
            {
                return new Command<TestModel>(async (TestModel test) => {
                    // A test with no result id ignores the command.
                    if (test.TestResultId.HasValue)
                    {
                        // Fetches the full test, and stops here if none comes back.
                        var result = await _testService.GetTestAsync(test.Id);
                        if (result == null)
                            return;

                        result.Book = Book;

                        // Once the user result has been fetched, the continuation opens the result
                        // screen with the fetched test and that result.
                        await _testService.GetTestResultAsync(test.TestResultId.Value)
                            .ContinueWith(next => _navigationService.Navigate<Test.TestResultViewModel, Tuple<TestModel, UserTestResultModel>>(
                                new Tuple<TestModel, UserTestResultModel>(result, next.Result)));

                    }

                });
            }
        }
        public ICommand OpenTestOpticalFormCommand
        {
            get
            {
                return new Command<TestModel>(async (TestModel test) =>
                {
                    // The handler is registered before a solve path is chosen, so it waits for
                    // completion from either path. It copies the result id onto every list test
                    // with a matching Id, refreshes BookContent, then unsubscribes so it runs
                    // once. For example, a completed test with Id 7 and result id 15 sets
                    // TestResultId to 15 on list test 7, which lets OpenTestResultCommand act on
                    // it.
                    Xamarin.Forms.MessagingCenter.Subscribe<TestCompletedMessage>(this, "testcompleted", async (sender) =>
                    {
                        var completedTest = sender.Test;
                        BookContent.Tests.Where(c => c.Id == completedTest.Id).ForEach(c =>
                        {
                            c.TestResultId = completedTest.TestResultId;
                            
                        });
                        await RaisePropertyChanged(() => BookContent);
                        Xamarin.Forms.MessagingCenter.Unsubscribe<TestCompletedMessage>(this, "testcompleted");

                    });

                    


                    // Users without the SolveTestOnApp permission go straight to the optical form.
                    // Others choose between the optical form and solving in the app.
                    if (!_workContext.CurrentUser.IsUserAllowed(DevAppPermissions.SolveTestOnApp))
                    {
                        await OpenOpticalForm(test);

                        
                    }
                    else
                    {

                        var solveTypeConfig = new ActionSheetConfig()
                            .SetTitle("Çözüm tipini seçiniz")

                            .Add("Optik Forma İşaretle", async () =>
                            {
                                await OpenOpticalForm(test);

                            }, null)
                            .Add("Uygulama üzerinden çöz", async () =>
                            {
                                // Passes the test id with a null second value, which is the
                                // default for int?.
                                await _navigationService.Navigate<TestSolveViewModel,
                                    Tuple<int, int?>>(new Tuple<int ,int?>(test.Id,default));

                            }, null)
                            .SetCancel("İptal");
                        UserDialogs.Instance.ActionSheet(solveTypeConfig);
                    }


                });
            }
        }

        /// <summary>
        /// Shows a loading dialog while it fetches the full test, builds its question options,
        /// attaches Book and opens the optical form. If the fetch returns null, the user stays on
        /// the list.
        /// </summary>
        public async Task OpenOpticalForm(TestModel test)
        {
            using (UserDialogs.Instance.Loading("Yükleniyor",null,null,true, null))
            {
                var result = await _testService.GetTestAsync(test.Id);
                if (result != null)
                {
                    TestExtensions.CreateQuestionOptions(result, false);
                    result.Book = Book;
                    await _navigationService.Navigate<Test.TestOpticalFormViewModel, TestModel>(result);
                }
            }
        }
    }
    


}
