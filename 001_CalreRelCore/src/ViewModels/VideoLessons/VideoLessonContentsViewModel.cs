/*
 * Loads one video lesson's contents and shows them as groups of items for a list view, optionally
 * narrowed to a single content id. Prepare stores the lesson id and optional content id from the
 * navigation tuple, Initialize runs FetchData, and FetchAllCommand reruns it to refresh. FetchData
 * fills Contents, which Search then filters by FilterString without fetching again. Both paths
 * rebuild GroupedVideoLessons through ToGroupedContents, and IsNotFound tracks whether those
 * groups are empty. Picking a Video navigates to the player and clears the selection.
 */
using CalreRel.Core.Models.VideoLessons;
using CalreRel.Core.Services.Interfaces;
using MvvmHelpers;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.VideoLessons
{
    /// <summary>
    /// Item1 of the navigation parameter is the lesson id and Item2 is an optional content id.
    /// </summary>
    public class VideoLessonContentsViewModel : BaseViewModel<Tuple<int, int?>>
    {
        private readonly IVideLessonService _videLessonService;
        private readonly IMvxNavigationService _navigationService;
        private int _videoLessonId;
        private int? _videoContentId;
        private VideoLessonItemModel _video;
        private bool _isRefreshing;
        private bool _isNotFound;
        private ObservableCollection<Grouping<VideoLessonContentModel, VideoLessonItemModel>> _gropedVideoLessons;
        private List<VideoLessonContentModel> _contents;
        private VideoLessonModel _videoLesson;
        private string _filterString;

        public VideoLessonContentsViewModel(IVideLessonService videoLessonService,
            IMvxNavigationService navigationService) {
            _videLessonService = videoLessonService;
            _navigationService = navigationService;
        }

        public int VideoLessonId {
            get => _videoLessonId;
            set {
                if (_videoLessonId == value)
                    return;
                _videoLessonId = value;
                RaisePropertyChanged(() => VideoLessonId);
            }
        }

        public int? VideoContentId {
            get => _videoContentId;
            set {
                if (_videoContentId == value)
                    return;
                _videoContentId = value;
                RaisePropertyChanged(() => VideoContentId);
            }
        }

        /// <summary>
        /// FetchData reads both ids, so they must be set here before Initialize runs.
        /// </summary>
        public override void Prepare(Tuple<int, int?> parameter) {
            VideoLessonId = parameter.Item1;
            VideoContentId = parameter.Item2;
        }

        public override async Task Initialize() {
            await FetchData();
        }

        public VideoLessonItemModel Video {
            get => _video;
            set {
                if (Equals(_video, value))
                    return;

                _video = value;
                RaisePropertyChanged(() => Video);

                if (_video == null)
                    return;

                // A non-null selection triggers navigation, then resets to null. The nested set
                // stops at the null check, so the same item can be picked again.
                VideoSelectedCommand.Execute(_video);
                Video = null;
            }
        }

        /// <summary>
        /// The getter builds a new Command on each read, and Execute does not wait for the
        /// navigation to finish.
        /// </summary>
        public ICommand VideoSelectedCommand => new Command<VideoLessonItemModel>(async (video) => await
            VideoSelected(video));

        public bool IsRefreshing {
            get => _isRefreshing;
            set {
                if (_isRefreshing == value)
                    return;

                SetProperty(ref _isRefreshing, value);
            }
        }

        public bool IsNotFound {
            get => _isNotFound;
            set {
                if (_isNotFound == value)
                    return;

                SetProperty(ref _isNotFound, value);
            }
        }

        public ICommand FetchAllCommand => new Command(async () => await FetchData());

        private async Task VideoSelected(VideoLessonItemModel video) {
            // The player receives the loaded lesson's Id together with the chosen item's Id.
            await _navigationService.Navigate<ViewVideoViewModel, Tuple<int, int>>(new
                Tuple<int, int>(VideoLesson.Id, video.Id));
        }

        public ObservableCollection<Grouping<VideoLessonContentModel, VideoLessonItemModel>> GroupedVideoLessons {
            get => _gropedVideoLessons;
            set {
                if (Equals(GroupedVideoLessons, value))
                    return;

                SetProperty(ref _gropedVideoLessons, value);
                // A null or empty collection sets IsNotFound, so a failed fetch or an empty search
                // both show the not-found state.
                IsNotFound = value == null || !value.Any();
            }
        }

        public List<VideoLessonContentModel> Contents {
            get => _contents;
            set {
                if (Equals(_contents, value))
                    return;

                _contents = value;
                RaisePropertyChanged(() => Contents);
            }
        }

        public VideoLessonModel VideoLesson {
            get => _videoLesson;
            set {
                if (Equals(_videoLesson, value))
                    return;

                _videoLesson = value;
                RaisePropertyChanged(() => VideoLesson);
            }
        }

        private async Task FetchData() {
            IsRefreshing = true;

            try {
                await Task.Delay(100);
                VideoLesson = await _videLessonService.GetVideoLessonContents(VideoLessonId);
                Contents = VideoLesson.VideoLessonContentModels;

                // For example, a VideoContentId of 5 keeps only the content whose Id is 5. If
                // nothing matches, the groups end up empty.
                if (VideoContentId != null)
                    Contents = Contents.Where(c => c.Id == VideoContentId.Value).ToList();

                ToGroupedContents(Contents);
            }
            catch (Exception) {
                Contents = null;
                GroupedVideoLessons = new ObservableCollection<Grouping<VideoLessonContentModel, VideoLessonItemModel>>();
            }
            finally {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Orders contents by DisplayOrder and wraps each one with its own items as a single group.
        /// Any failure while building the groups falls back to an empty collection.
        /// </summary>
        private void ToGroupedContents(IEnumerable<VideoLessonContentModel> contents) {
            try {
                var grouped =
                    from content in contents.OrderBy(content => content.DisplayOrder)
                    select new Grouping<VideoLessonContentModel, VideoLessonItemModel>(content,
                        content.VideoLessonItemModels);
                GroupedVideoLessons = new ObservableCollection<Grouping<VideoLessonContentModel, VideoLessonItemModel>>(grouped);
            }
            catch (Exception) {
                GroupedVideoLessons = new ObservableCollection<Grouping<VideoLessonContentModel, VideoLessonItemModel>>();
            }
        }

        public string FilterString {
            get => _filterString;
            set {
                // The comparison is ordinal, so a change of case alone still triggers a new
                // search.
                if (string.Equals(_filterString, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref _filterString, value);
                Search();
            }
        }

        private void Search() {
            IsRefreshing = true;

            // Before a successful fetch, Contents is null. The search then does nothing and leaves
            // the current groups as they are.
            if (Contents == null) {
                IsRefreshing = false;
                return;
            }

            if (!Contents.Any()) {
                IsRefreshing = false;
                return;
            }

            // Splits on spaces and drops empty entries, so "intro  part" gives the two terms
            // "intro" and "part". An empty filter shows all contents.
            var filterTexts =
                string.IsNullOrEmpty(FilterString)
                    ? null
                    : FilterString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // A content is kept if its title contains every term, or if any of its items' titles
            // contains every term, ignoring case under the current culture. A kept group shows all
            // of its items, not just the matching ones. For example, content "Part 1" with the
            // item "Intro part A" matches "intro part".
            var filteredContents = (filterTexts == null)
                ? Contents
                : Contents.Where(c => filterTexts.All(f => CultureInfo.CurrentCulture.CompareInfo.IndexOf(c.Title, f, CompareOptions.IgnoreCase) >= 0) || 
                                      c.VideoLessonItemModels.Any(t => filterTexts.All(f => CultureInfo.CurrentCulture.CompareInfo.IndexOf(t.Title, f, CompareOptions.IgnoreCase) >= 0))).ToList();

            // When no content matches, the groups are set to an empty collection, which turns
            // IsNotFound on.
            if (filteredContents.Any())
                ToGroupedContents(filteredContents);
            else
                GroupedVideoLessons = new ObservableCollection<Grouping<VideoLessonContentModel, VideoLessonItemModel>>();

            IsRefreshing = false;
        }
    }
}
