/*
 * Loads one package's contents and shows them as three lists (books, online exams and video
 * lessons), then navigates when an item is picked. Prepare stores the package id, and Initialize
 * or FetchAllCommand then runs FetchData, which raises IsRefreshing and asks the packages service
 * for that package. The result is assigned to Package, whose setter builds the three collections
 * and clears IsRefreshing. Each collection's setter then sets its matching not-found flag. Picking
 * an item sets PackageContent, which runs PackageSelectedCommand and then clears itself.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Enums;
using CalreRel.Core.Models.Books;
using CalreRel.Core.Models.Packages;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.ViewModels.Books;
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Packages
{
    public partial class PackageDetailViewModel : BaseViewModel<int>
    {
        private bool _bookIsNotFound;
        private ObservableCollection<PackageContentModel> _books;
        private bool _isRefreshing;
        private bool _onlineExamNotFound;
        private ObservableCollection<PackageContentModel> _onlineExams;
        private PackagesApiModel _package;
        private PackageContentModel _packageContent;
        private int _packageId;
        private IPackagesService _packagesService;
        private bool _videoLessonisNotFound;
        private ObservableCollection<PackageContentModel> _videoLessons;


        /// <summary>
        /// The navigation service is kept for PackageContentSelected, which uses it for every move
        /// to a book or exam page.
        /// </summary>
        public PackageDetailViewModel(IMvxNavigationService navigationService, IPackagesService packagesService)
        {
            _navigationService = navigationService;
            _packagesService = packagesService;
        }

        public int PackageId
        {
            get { return _packageId; }
            set
            {
                if (_packageId == value)
                    return;

                _packageId = value;
                RaisePropertyChanged(() => PackageId);
            }
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so PackageId is already set when FetchData
        /// reads it.
        /// </summary>
        public override void Prepare(int packageId)
        {
            PackageId = packageId;
        }

        public override async Task Initialize()
        {
            await FetchData();
        }

        #region Properties
        public PackageContentModel PackageContent
        {
            get => _packageContent;
            // The selection works as a trigger. A non-null item runs PackageSelectedCommand, and
            // the property is then set back to null. Because of that reset, picking the same item
            // again passes the Equals check instead of being ignored.
            set
            {
                if (Equals(_packageContent, value))
                    return;
                
                _packageContent = value;
                RaisePropertyChanged(() => PackageContent);
                if (_packageContent == null) 
                    return;

                PackageSelectedCommand.Execute(_packageContent);
                PackageContent = null;
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command around PackageContentSelected.
        /// </summary>
        public ICommand PackageSelectedCommand => new
            Command<PackageContentModel>(async (packageContent) => await PackageContentSelected(packageContent));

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

        public bool BookIsNotFound
        {
            get => _bookIsNotFound;
            set
            {
                if (_bookIsNotFound == value)
                    return;

                SetProperty(ref _bookIsNotFound, value);
            }
        }

        public bool OnlineExamIsNotFound
        {
            get => _onlineExamNotFound;
            set
            {
                if (_onlineExamNotFound == value)
                    return;

                SetProperty(ref _onlineExamNotFound, value);
            }
        }

        public bool VideoLessonIsNotFound
        {
            get => _videoLessonisNotFound;
            set
            {
                if (_videoLessonisNotFound == value)
                    return;

                SetProperty(ref _videoLessonisNotFound, value);
            }
        }
        
        /// <summary>
        /// Pull-to-refresh and similar bindings rerun the same FetchData path as Initialize.
        /// </summary>
        public ICommand FetchAllCommand => new
            Command(async () => await FetchData());

        /// <summary>
        /// Books open BookDetailViewModel with a BookModel holding only the item's Id and Title.
        /// Trying exams open ExamPreviewViewModel with the item's Guid and a null int. Video
        /// lessons do nothing. Any other entity type throws ArgumentOutOfRangeException.
        /// </summary>
        private async Task PackageContentSelected(PackageContentModel packageContent)
        {
            switch(packageContent.EntityType)
            {
                case ProductPackagesEntityType.Book:
                    var bookContent = new BookModel
                    {
                        BookId = packageContent.Id,
                        BookName = packageContent.Title
                    };
                    await _navigationService.Navigate<BookDetailViewModel, BookModel>(bookContent);
                    break;
                
                case ProductPackagesEntityType.VideoLesson:
                    break;
                
                case ProductPackagesEntityType.TryingExam:
                    await _navigationService.Navigate<ExamPreviewViewModel, Tuple<Guid, int?>>(new Tuple<Guid, int?>(packageContent.Guid, null));
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public PackagesApiModel Package
        {
            get => _package;
            // Assigning a package replaces all three collections at once with copies of its lists.
            // It also sets IsRefreshing to false, so the fallback empty model from FetchData ends
            // the refresh as well.
            set
            {
                if (Equals(_package, value))
                    return;
                
                SetProperty(ref _package, value);
                
                Books = new ObservableCollection<PackageContentModel>(value.Books);
                OnlineExams  = new ObservableCollection<PackageContentModel>(value.OnlineExams);
                VideoLesson  = new ObservableCollection<PackageContentModel>(value.VideoLessons);
                IsRefreshing = false;
            }
        }
        
        public ObservableCollection<PackageContentModel> Books
        {
            get => _books;
            set
            {
                if (Equals(_books, value))
                    return;
                
                SetProperty(ref _books, value);
                // A null or empty list marks the section as not found. For example, a package with
                // zero books sets BookIsNotFound to true, while one book sets it to false.
                BookIsNotFound = value == null || !value.Any();
            }
        }    
        
        public ObservableCollection<PackageContentModel> OnlineExams
        {
            get => _onlineExams;
            set
            {
                if (Equals(_onlineExams, value))
                    return;
                
                SetProperty(ref _onlineExams, value);
                OnlineExamIsNotFound = value == null || !value.Any();
            }
        }    
        
        public ObservableCollection<PackageContentModel> VideoLesson
        {
            get => _videoLessons;
            set
            {
                // The comparison reads the property getter, which returns _videoLessons, so it
                // matches the other collection setters.
                if (Equals(VideoLesson, value))
                    return;
                
                SetProperty(ref _videoLessons, value);
                VideoLessonIsNotFound = value == null || !value.Any();
            }
        }

        #endregion

        /// <summary>
        /// IsRefreshing is set first so the view shows loading. Package is assigned on every path,
        /// whether with data or with an empty PackagesApiModel, so the refresh state is always
        /// cleared through the Package setter.
        /// </summary>
        private async Task FetchData()
        {
            IsRefreshing = true;
            await Task.Delay(100);
            try
            {
                // IsCompleted is also true for a faulted task, and reading Result on one throws.
                // That exception faults the continuation, the await rethrows it, and the catch
                // below assigns an empty model. A completed call returning null takes the else
                // branch instead.
                await _packagesService.GetPackageDetail(PackageId).ContinueWith((res) =>
                {
                    if (res.IsCompleted && res.Result != null)
                        Package = res.Result;
                    else
                        Package = new PackagesApiModel();
                });
            }
            catch (Exception)
            {
                Package = new PackagesApiModel();
            }
        }
    }
}
