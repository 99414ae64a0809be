using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Models.SmartBook;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Solution;
using MvvmCross.Navigation;
using MvvmHelpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.SmartBook
{
	public class SmartBookListViewModel : BaseViewModel
	{
		#region Fields
		private readonly IMvxNavigationService _navigationService;
		private readonly ISmartBookService _smartBookService;
		private bool _isRefreshing;
		private bool _isNotFound;
		private AppBookFilter _filter;
		private ObservableCollection<Grouping<string, SmartBookModel>> _groupedBooks;
		private string _filterString;
		#endregion

		#region Construcutor
		public SmartBookListViewModel(IMvxNavigationService navigationService, ISmartBookService smartBookService)
		{
			_navigationService = navigationService;
			_smartBookService = smartBookService;
		}
		#endregion

		#region Bindable Properties
		/// <summary>
		/// Is list refreshing
		/// </summary>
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

		public override async Task Initialize()
		{
			// The first load starts without a filter, so only the current FilterString is applied.
			await FetchBooks(null);
		}

		/// <summary>
		/// Show not found page
		/// </summary>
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
		#endregion

		#region Commands
		/// <summary>
		/// Event for clicking a book
		/// </summary>
		private async Task BookSelected(SmartBookModel selectedBook)
		{
			// The detail page receives only the book id.
			await _navigationService.Navigate<SmartBookViewModel, int>(selectedBook.BookId);
		}

		/// <summary>
		/// Command to register book selection
		/// </summary>
		public ICommand BookSelectedCommand => new Command<SmartBookModel>(
				async (book) => await BookSelected(book)
			);

		/// <summary>
		/// Refreshes or fetches books again
		/// </summary>
		public ICommand FetchBooksCommand => new Command(async () => await FetchBooks(Filter));

		/// <summary>
		/// Store recieved filter
		/// </summary>
		public AppBookFilter Filter
		{
			get => _filter;
			set
			{
				if (Equals(_filter, value))
					return;

				SetProperty(ref _filter, value);
			}
		}

		/// <summary>
		/// List of grouped books
		/// </summary>
		public ObservableCollection<Grouping<string, SmartBookModel>> GroupedBooks
		{
			get => _groupedBooks;
			set
			{
				if (Equals(_groupedBooks, value))
					return;

				SetProperty(ref _groupedBooks, value);
				// A null or empty collection switches the view to the not found state.
				IsNotFound = value == null || !value.Any();
				IsRefreshing = false;
			}
		}

		/// <summary>
		/// A string that filters book by name
		/// </summary>
		public string FilterString
		{
			get => _filterString;
			set
            {
				if (string.Equals(_filterString, value))
					return;

				SetProperty(ref _filterString, value);
				// A property setter cannot await, so each change starts a fetch without waiting
				// for it. Fast typing can start several fetches at once.
				FetchBooks(Filter).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Fetch book list
		/// </summary>
		private async Task FetchBooks(AppBookFilter filter = null)
        {
			IsRefreshing = true;

			//We need to avoid the 'stuck' UI issue here - await a 100ms delay which will not block everything.
			await Task.Delay(100);

			try
            {
				// The search text always overrides the filter's Name. A filter passed in is
				// changed in place and then stored as the current Filter.
				if (filter == null)
					filter = new AppBookFilter() { Name = this.FilterString };
				else
					filter.Name = this.FilterString;

				this.Filter = filter;

				await _smartBookService.GetBooksAsync(filter).ContinueWith((res) =>
				{
					// IsCompleted is also true for a faulted task, and reading Result then throws
					// inside the continuation. That exception surfaces at the await and reaches
					// the catch below, which also empties the list.
					if (res.IsCompleted && res.Result is PagedResult<SmartBookModel> pagedResult && pagedResult.Items.Any())
					{
						//Group books
						var groupRaw = pagedResult.Items.GroupBy(book => book.GroupStr).Select(
							classGroup => new Grouping<string, SmartBookModel>(classGroup.Key, classGroup));

						var grouped = new ObservableCollection<Grouping<string, SmartBookModel>>(groupRaw);
						// Every path through FetchBooks assigns a new collection, so the
						// GroupedBooks setter always gets past its equality check and turns
						// IsRefreshing off.
						GroupedBooks = grouped;
					}
					else
						GroupedBooks = new ObservableCollection<Grouping<string, SmartBookModel>>();
				});
			}
			catch(Exception)
            {
				GroupedBooks = new ObservableCollection<Grouping<string, SmartBookModel>>();
			}
        }

		/// <summary>
		/// Command that shows filter page
		/// </summary>
		public ICommand FilterButtonCommand => new Command(async () =>
		{
			// A null result leaves the current list and filter unchanged.
			var filter = await _navigationService.Navigate<SolutionListFilterViewModel, AppBookFilter, AppBookFilter>(Filter);

			if (filter != null)
				await FetchBooks(filter);
		});

		/// <summary>
		/// Clears offline data
		/// </summary>
		public ICommand ClearOfflineDataCommand => new Command(() => _smartBookService.ClearAllOfflineBooks());
		#endregion
	}
}
