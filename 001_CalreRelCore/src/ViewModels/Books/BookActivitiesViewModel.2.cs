/*
 * Shows one book activity as HTML. Navigation passes a tuple of an already loaded activity and an
 * optional id, and Prepare stores both. Initialize then starts LoadInitialData in the background.
 * When an id is present, that method fetches the activity through IBookService. Either way it
 * wraps the activity's Description in an HtmlWebViewSource for the web view to bind to. MvvmCross
 * calls Prepare before Initialize, which is why the tuple values are in place before loading reads
 * them.
 */
using CalreRel.Core.Models.Books;
using CalreRel.Core.Services;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Books
{
    /// <summary>
    /// Item1 is the activity model and Item2 an optional id; when both are given, the id wins and
    /// the fetched activity replaces Item1.
    /// </summary>
    public class BookActivitiesViewModel : MvxViewModel<Tuple<BookActivityModel, int?>>
    {
        private readonly IBookService _bookService;
        private BookActivityModel _activity;
        private int? _activityId;
        private HtmlWebViewSource _htmlWebViewSource;
        private MvxNotifyTask _loadInitialDataTask;

        public BookActivitiesViewModel(IBookService bookService)
        {
            _bookService = bookService;
        }

        public BookActivityModel Activity
        {
            get => _activity;
            set
            {
                if (Equals(_activity, value))
                {
                    return;
                }
                SetProperty(ref _activity, value);
            }
        }

        public int? ActivityId
        {
            get => _activityId;
            set
            {
                if (Equals(_activityId, value))
                {
                    return;
                }
                SetProperty(ref _activityId, value);
            }
        }

        public HtmlWebViewSource HtmlWebViewSource
        {
            get => _htmlWebViewSource;
            set
            {
                if (Equals(_htmlWebViewSource, value))
                {
                    return;
                }
                SetProperty(ref _htmlWebViewSource, value);
            }
        }

        public override Task Initialize()
        {
            // MvxNotifyTask runs the load without blocking navigation and records its completion
            // or failure, so the view can bind to LoadInitialDataTask for busy or error state.
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);

            // Returns an already completed task, so Initialize finishes before the load does.
            return Task.FromResult(0);
        }

        public override void Prepare(Tuple<BookActivityModel, int?> tuple)
        {
            Activity = tuple.Item1;
            ActivityId = tuple.Item2;
        }

        private async Task LoadInitialData()
        {
            if (ActivityId.HasValue)
            {
                // The fetched activity overwrites whatever Prepare stored from Item1.
                var result = await _bookService.GetBookActivityAsync(ActivityId.Value);
                Activity = result;
                HtmlWebViewSource = new HtmlWebViewSource { Html = Activity.Description };
            }
            else
            {
                // Without an id, the activity passed in Item1 must be non-null, since its
                // Description is read directly.
                HtmlWebViewSource = new HtmlWebViewSource { Html = Activity.Description };
            }
        }

        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            // The setter is private and raises the change notification itself, so only Initialize
            // assigns the task.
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
    }
}
