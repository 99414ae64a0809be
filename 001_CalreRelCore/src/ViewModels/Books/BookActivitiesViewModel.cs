/*
 * Shows one book activity's description as HTML in a web view. Navigation hands Prepare a pair
 * holding an optional activity and an optional id. Initialize then starts a background load. When
 * an id is present, the load fetches the activity from the book service and replaces the passed
 * one. In both cases it builds the HTML source from the activity's description.
 */
using System;
using System.Threading.Tasks;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Books
{
    public partial class BookActivitiesViewModel : MvxViewModel<Tuple<BookActivityModel, int?>>
    {
        /// <summary>
        /// Either comes in through Prepare or, when an id is given, is overwritten by the activity
        /// fetched in LoadInitialData.
        /// </summary>
        private BookActivityModel _activity;
        private int? _activityId;
        private readonly IBookService _bookService;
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
                    return;
                SetProperty(ref _activity, value);
            }
        }

        public int? ActivityId
        {
            get => _activityId;
            set
            {
                if (Equals(_activityId, value))
                    return;
                SetProperty(ref _activityId, value);
            }
        }

        public HtmlWebViewSource HtmlWebViewSource
        {
            get => _htmlWebViewSource;
            set
            {
                if (Equals(_htmlWebViewSource, value))
                    return;
                SetProperty(ref _htmlWebViewSource, value);
            }
        }

        /// <summary>
        /// Returns an already finished task, so navigation does not wait for the service call; the
        /// view can bind to LoadInitialDataTask to follow the load instead.
        /// </summary>
        public override Task Initialize()
        {
            LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);

            return Task.FromResult(0);
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so both values are set before LoadInitialData
        /// reads them.
        /// </summary>
        public override void Prepare(Tuple<BookActivityModel, int?> tuple)
        {
            Activity = tuple.Item1;
            ActivityId = tuple.Item2;
        }

        private async Task LoadInitialData()
        {
            // The id takes precedence: with an id, the passed activity is discarded and the
            // service result supplies the description.
            if (ActivityId.HasValue)
            {
                Activity = await _bookService.GetBookActivityAsync(ActivityId.Value);

                HtmlWebViewSource = new HtmlWebViewSource {Html = Activity.Description};
            }
            else
            {
                HtmlWebViewSource = new HtmlWebViewSource {Html = Activity.Description};
            }
        }

        #region Task

        /// <summary>
        /// Only Initialize assigns this, and the change notification lets bindings move to the new
        /// task wrapper.
        /// </summary>
        public MvxNotifyTask LoadInitialDataTask
        {
            get => _loadInitialDataTask;
            private set
            {
                if (Equals(_loadInitialDataTask, value))
                    return;
                _loadInitialDataTask = value;
                RaisePropertyChanged(nameof(LoadInitialDataTask));
            }
        }

        #endregion
    }
}
