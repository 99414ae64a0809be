/*
 * Filter screen for a solution list that loads its choice lists and edits an AppBookFilter in
 * place. Prepare stores the incoming filter. Initialize then loads the lesson, class, category,
 * education-year and publisher lists in the background and selects the items that match the
 * filter's stored ids. Each selection setter and the HasSolution setter write straight back into
 * that same Filter object. The commands close the screen with no result, a fresh empty filter, or
 * the edited Filter.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Solution
{
    public class SolutionListFilterViewModel : BaseViewModel<AppBookFilter, AppBookFilter>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IBookService _bookService;

        /// <summary>
        /// Set in Prepare before Initialize runs; FetchLists and every selection setter dereference
        /// it.
        /// </summary>
        private AppBookFilter _filter;
        private bool _hasSolution;
        private MvxNotifyTask _loadInitialDataTask;

        private ObservableCollection<SelectListItem> _lessons;
        private SelectListItem _selectedLesson;
        private ObservableCollection<SelectListItem> _classes;
        private SelectListItem _selectedClass;
        private ObservableCollection<SelectListItem> _categories;
        private SelectListItem _selectedCategory;
        private ObservableCollection<SelectListItem> _educationYears;
        private SelectListItem _selectedEducationYear;
        private ObservableCollection<SelectListItem> _publishers;
        private SelectListItem _selectedPublisher;

        public SolutionListFilterViewModel(IMvxNavigationService navigationService, IBookService bookService)
        {
            _navigationService = navigationService;
            _bookService = bookService;
        }

        /// <summary>
        /// Keeps the received instance rather than a copy, so later edits land on this object.
        /// </summary>
        public override void Prepare(AppBookFilter filter)
        {
            Filter = filter;
        }

        public AppBookFilter Filter { get => _filter; set => SetProperty(ref _filter, value); }

        /// <summary>
        /// Mirrors the flag into Filter and raises a change for ChechedChanged, so a bound getter
        /// fetches a newly created command.
        /// </summary>
        public bool HasSolution { get => _hasSolution; set { if (_hasSolution == value) return; SetProperty(ref _hasSolution, value); Filter.HasSolution = value; RaisePropertyChanged(nameof(ChechedChanged)); } }

        #region Initialize
        /// <summary>
        /// Returns an already-completed task so the screen can show at once. The loading runs
        /// inside LoadInitialDataTask, whose state the view can bind to.
        /// </summary>
        public override Task Initialize()
        {
            LoadInitialDataTask = MvxNotifyTask.Create(FetchLists());
            return Task.FromResult(0);
        }


        /// <summary>
        /// The five lists are awaited one after another while a loading dialog shows; disposing it
        /// at the end of the using block closes the dialog.
        /// </summary>
        private async Task FetchLists()
        {
            using (UserDialogs.Instance.Loading("Yükleniyor"))
            {
                Lessons = await _bookService.GetLessons();
                Classes = await _bookService.GetClasses();
                Categories = await _bookService.GetCategories();
                EducationYears = await _bookService.GetEducationYears();
                Publishers = await _bookService.GetPublishers();

                // Restores selections only after all lists are loaded. A missing id or an id
                // absent from its list yields null; the field is still null then, so the setter
                // returns before touching Filter. For example, LessonId 5 selects the Lessons item
                // whose IntValue is 5.
                SelectedLesson = Filter.LessonId.HasValue ? Lessons.FirstOrDefault(c => c.IntValue == Filter.LessonId) : null;
                SelectedClass = Filter.ClassId.HasValue ? Classes.FirstOrDefault(c => c.IntValue == Filter.ClassId) : null;
                SelectedCategory = Filter.CategoryId.HasValue ? Categories.FirstOrDefault(c => c.IntValue == Filter.CategoryId) : null;
                SelectedEducationYear = Filter.EducationYearId.HasValue ? EducationYears.FirstOrDefault(c => c.IntValue == Filter.EducationYearId) : null;
                SelectedPublisher = Filter.PublisherId.HasValue ? Publishers.FirstOrDefault(c => c.IntValue == Filter.PublisherId) : null;
                // Runs after the lists, so the checkbox state is taken from the filter that was
                // passed in.
                HasSolution = Filter.HasSolution;
            }
        }
        #endregion

        #region Initial Data
        public MvxNotifyTask LoadInitialDataTask { get => _loadInitialDataTask; private set { if (Equals(_loadInitialDataTask, value)) return; _loadInitialDataTask = value; RaisePropertyChanged(nameof(LoadInitialDataTask)); } }
        #endregion

        #region Commands
        /// <summary>
        /// Expression-bodied, so each read of the property builds a new Command; closes without
        /// returning a filter.
        /// </summary>
        public ICommand CloseCommand => new Command(async () =>
        {
            await _navigationService.Close(this);
        });

        /// <summary>
        /// Returns a newly constructed AppBookFilter, leaving the edited Filter unused.
        /// </summary>
        public ICommand ResetFiltetAndCloseCommand => new Command(async () =>
        {
            await _navigationService.Close(this, new AppBookFilter());
        });
        /// <summary>
        /// Returns the same Filter object the selection setters have been writing into.
        /// </summary>
        public ICommand ApplyFilterCommand => new Command(async () =>
        {
            await _navigationService.Close(this, Filter);
        });
        #endregion

        #region Lists
        public ObservableCollection<SelectListItem> Lessons { get => _lessons; set { if (Equals(_lessons, value)) return; SetProperty(ref _lessons, value); } }
        /// <summary>
        /// Copies the chosen item's IntValue into Filter.LessonId; the class, category,
        /// education-year and publisher setters follow the same pattern.
        /// </summary>
        public SelectListItem SelectedLesson { get => _selectedLesson; set { if (Equals(_selectedLesson, value)) return; SetProperty(ref _selectedLesson, value); Filter.LessonId = value.IntValue; } }

        public ObservableCollection<SelectListItem> Classes { get => _classes; set { if (Equals(_classes, value)) return; SetProperty(ref _classes, value); } }
        public SelectListItem SelectedClass { get => _selectedClass; set { if (Equals(_selectedClass, value)) return; SetProperty(ref _selectedClass, value); Filter.ClassId = value.IntValue; } }

        /// <summary>
        /// Raises HasCategory too, since that value is computed from the list and has no setter of
        /// its own.
        /// </summary>
        public ObservableCollection<SelectListItem> Categories { get => _categories; set { if (Equals(_categories, value)) return; SetProperty(ref _categories, value); RaisePropertyChanged(nameof(HasCategory)); } }
        /// <summary>
        /// False while the list is still null (before loading) or when the service returned an
        /// empty list.
        /// </summary>
        public bool HasCategory => Categories != null && Categories.Any();
        public SelectListItem SelectedCategory { get => _selectedCategory; set { if (Equals(_selectedCategory, value)) return; SetProperty(ref _selectedCategory, value); Filter.CategoryId = value.IntValue; } }

        public ObservableCollection<SelectListItem> EducationYears { get => _educationYears; set { if (Equals(_educationYears, value)) return; SetProperty(ref _educationYears, value); RaisePropertyChanged(nameof(HasEducationYear)); } }
        public bool HasEducationYear => EducationYears != null && EducationYears.Any();
        public SelectListItem SelectedEducationYear { get => _selectedEducationYear; set { if (Equals(_selectedEducationYear, value)) return; SetProperty(ref _selectedEducationYear, value); Filter.EducationYearId = value.IntValue; } }

        public ObservableCollection<SelectListItem> Publishers { get => _publishers; set { if (Equals(_publishers, value)) return; SetProperty(ref _publishers, value); RaisePropertyChanged(nameof(HasPublisher)); } }
        public bool HasPublisher => Publishers != null && Publishers.Any();
        public SelectListItem SelectedPublisher { get => _selectedPublisher; set { if (Equals(_selectedPublisher, value)) return; SetProperty(ref _selectedPublisher, value); Filter.PublisherId = value.IntValue; } }
        #endregion

        #region Has Solution
        /// <summary>
        /// Flips the flag through the HasSolution setter, so Filter.HasSolution changes with it.
        /// </summary>
        public ICommand ChechedChanged => new Command(() =>
        {
            HasSolution = !HasSolution;
        });
        #endregion
    }
}
