/*
 * Loads one video lesson item for display and builds a preview link for it. Navigation hands in a
 * pair of ids through Prepare, which must run before Initialize so the fetch looks up the right
 * video. Initialize and FetchAllCommand both run the same FetchData, which updates IsRefreshing,
 * Video and SecretViewLink in turn. The view picks up these values through property-change
 * notifications. CloseCommand asks the navigation service to close this view model.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.AppContext;
using CalreRel.Core.Models.VideoLessons;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.VideoLessons
{
    public partial class ViewVideoViewModel : BaseViewModel<Tuple<int,int>>
    {
        private bool _isNotFound;
        private bool _isRefreshing;
        private string _secretViewLink;
        private int _videLessonId;
        private IVideLessonService _videLessonService;
        private VideoLessonItemModel _video;
        private int _videoId;


        /// <summary>
        /// FetchData dereferences the lesson service and the work context without null checks, so
        /// both must be supplied here.
        /// </summary>
        public ViewVideoViewModel(IVideLessonService videLessonService, IMvxNavigationService navigationService, IWorkContext workContext)
        {
            _videLessonService = videLessonService;
            _navigationService = navigationService;
            _workContext = workContext;
        }

        public int VideLessonId
        {
            get => _videLessonId;
            set
            {
                if (_videLessonId == value)
                {
                    return;
                }
                _videLessonId = value;
                RaisePropertyChanged(() => VideLessonId);
            }
        }

        public int VideoId
        {
            get => _videoId;
            set
            {
                if (_videoId == value)
                {
                    return;
                }
                _videoId = value;
                RaisePropertyChanged(() => VideoId);
            }
        }

        /// <summary>
        /// Item1 is the lesson id, used only inside the link, and Item2 is the video id passed to
        /// GetVideo. For example, (7, 42) fetches video 42 and builds a link with id=7.
        /// </summary>
        public override void Prepare(Tuple<int, int> parameter)
        {
            VideLessonId = parameter.Item1;
            VideoId = parameter.Item2;
        }

        public override async Task Initialize()
        {
            await FetchData();
        }

        public VideoLessonItemModel Video
        {
            get => _video;
            set
            {
                if (Equals(_video, value))
                {
                    return;
                }
                // SetProperty raises the change notification, and the early return above skips it
                // when the value is unchanged.
                SetProperty(ref _video, value);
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
        /// <summary>
        /// Each read of this property builds a new Command, and each execution runs a full fetch,
        /// including the busy flag.
        /// </summary>
        public ICommand FetchAllCommand => new Command(async () => { await FetchData(); });

        public string SecretViewLink
        {
            get => _secretViewLink;
            set
            {
                // Ordinal comparison means links that differ only in letter case still count as a
                // change and are republished.
                if (string.Equals(_secretViewLink, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref _secretViewLink, value);
            }
        }

        private async Task FetchData()
        {
            // The busy flag is set before the delay and the service call so the view shows it for
            // the whole load; it is cleared once the link is built or the lookup comes back empty.
            IsRefreshing = true;

            // Every fetch waits 100 ms before calling the service.
            await Task.Delay(100);
            
            // Video is assigned even when the lookup returns null, so a refresh that finds nothing
            // clears the previously shown video.
            Video = await _videLessonService.GetVideo(VideoId);

            // The link carries the lesson id, the video's code and the current user's Guid as the
            // key; it needs Video and CurrentUser to be non-null, so an empty lookup clears
            // IsRefreshing and stops here.
            if (Video == null || _workContext.CurrentUser == null)
            {
                IsRefreshing = false;
                return;
            }
            // After a null lookup this line is skipped, so the previous link remains. With lesson
            // 7 and code "abc", the query becomes id=7&code=abc&key= followed by the user's Guid.
            SecretViewLink = string.Format("{0}/VideoLessons/VideoLessonView/PreviewVideo?id={1}&code={2}&key={3}", "https://lessons.example", VideLessonId,
                Video.Code, _workContext.CurrentUser.Guid);
            IsRefreshing = false;
        }

        public ICommand CloseCommand => new Command(async () => { await _navigationService.Close(this); });

        /// <summary>
        /// As an async void method, it lets the caller neither await it nor observe its exceptions.
        /// </summary>
        private async void FetchAll()
        {
            await FetchData();
        }

        private async void Close()
        {
            await _navigationService.Close(this);
        }
    }
}
