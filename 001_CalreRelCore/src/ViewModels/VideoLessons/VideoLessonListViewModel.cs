/*
 * Shows the list of video lessons and lets the user pick one or redeem an activation code.
 * FetchData loads the list from the video lesson service into VideoLessons. The VideoLessons
 * setter then derives IsNotFound and turns IsRefreshing off. Choosing a lesson through the bound
 * VideoLesson property navigates to its contents. A successful code registration reloads the list.
 */
using Acr.UserDialogs;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.ActivationCode;
using CalreRel.Core.Models.VideoLessons;
using CalreRel.Core.Services;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.VideoLessons
{
    public partial class VideoLessonListViewModel : BaseViewModel
    {
        private IActivationCodeService _activationCodeService;
        private bool _isNotFound;
        private bool _isRefreshing;
        private IVideLessonService _videLessonService;
        private VideoLessonModel _videoLesson;
        private ObservableCollection<VideoLessonModel> _videoLessons;


        public VideoLessonListViewModel(IMvxNavigationService navigationService,IVideLessonService videLessonService, IActivationCodeService activationCodeService)
        {
            _navigationService = navigationService;
            _videLessonService = videLessonService;
            _activationCodeService = activationCodeService;
        }

        /// <summary>
        /// Loads the list once when the view model is initialized, before the user can refresh.
        /// </summary>
        public override async Task Initialize()
        {
            await FetchData();
        }

        #region Properties
        public VideoLessonModel VideoLesson
        {
            get => _videoLesson;
            // The setter is a one-shot selection trigger: it runs the navigation command and then
            // resets itself to null, so tapping the same lesson again is still a change. The reset
            // re-enters this setter, raises the change for null and stops at the null check.
            set
            {
                if (Equals(_videoLesson, value))
                {
                    return;
                }
                _videoLesson = value;
                RaisePropertyChanged(() => VideoLesson);
                if (_videoLesson is null)
                {
                    return;
                }

                VideoLessonSelectedCommand.Execute(_videoLesson);
                VideoLesson = null;
            }
        }

        public ICommand VideoLessonSelectedCommand => new Command<VideoLessonModel>(async (videoLesson) => await VideoLessonSelected(videoLesson));

        /// <summary>
        /// Prompts for a numeric code and returns quietly on cancel or empty text. Otherwise it
        /// posts the code and toasts the service's description, and reloads the list only when the
        /// registration succeeded.
        /// </summary>
        public ICommand RegisterCodeCommand => new Command(async() => {

            var customInput = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                InputType = InputType.Number,
                OkText = "Tamam",
                CancelText="İptal",
                Title = "Aktivasyon Kodunuzu Giriniz"
            });

            if (!customInput.Ok)
                return;
            if (string.IsNullOrEmpty(customInput.Text))
                return;

            var model = new RegisterActivationCodeModel
            {
                Code = customInput.Text
            };
            
            var data = await _activationCodeService.RegisterCode(model);

            UserDialogs.Instance.Toast(data.Description);

            if (data.IsSuccess)
                await FetchData();
        });

        public bool IsRefreshing
        {
            get => _isRefreshing;
            // The equality check skips SetProperty when the value is unchanged.
            set
            {
                if (_isRefreshing == value)
                    return;
                SetProperty(ref _isRefreshing, value);
            }
        }

        public bool IsNotFound
        {
            get { return _isNotFound; }
            set
            {
                if (_isNotFound == value)
                    return;

                SetProperty(ref _isNotFound, value);
            }
        }

        public ICommand FetchAllCommand => new Command(async () => await FetchData());


        #endregion

        #region Functions
        /// <summary>
        /// Passes the lesson Id with a null second item as the navigation parameter.
        /// </summary>
        async Task VideoLessonSelected(VideoLessonModel videoLesson)
        {
            await _navigationService.Navigate<VideoLessonContentsViewModel,
                Tuple<int, int?>>(new Tuple<int, int?>(videoLesson.Id, null));
        }
        public ObservableCollection<VideoLessonModel> VideoLessons
        {
            get => _videoLessons;
            // Each assignment derives the empty-state flag and ends the refresh started by
            // FetchData. For example, an empty collection sets IsNotFound to true and IsRefreshing
            // to false.
            set
            {
                if (Equals(_videoLessons, value))
                    return;
                SetProperty(ref _videoLessons, value);
                IsNotFound = value is null || !value.Any(); 
                IsRefreshing = false;
            }
        }

        async Task FetchData()
        {
            // Turns the refresh indicator on; it is switched off only by the VideoLessons setter.
            IsRefreshing = true;
            await Task.Delay(100);
            try
            {
                // A null result becomes an empty collection. If GetAll fails, reading Result
                // throws inside the continuation, and awaiting it carries the exception to the
                // catch below.
                await _videLessonService.GetAll().ContinueWith(res => {
                    if (!res.IsCompleted || res.Result is null)
                    {
                        VideoLessons = new ObservableCollection<VideoLessonModel>();
                        return;
                    }
                    VideoLessons = new ObservableCollection<VideoLessonModel>(res.Result);
                });
            }
            catch(Exception)
            {
                // Assigning an empty collection here still shows the not-found state and stops
                // refreshing.
                VideoLessons = new ObservableCollection<VideoLessonModel>();
            }
        }
        #endregion
    }
}
