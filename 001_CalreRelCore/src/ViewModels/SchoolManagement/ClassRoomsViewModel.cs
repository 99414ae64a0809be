/*
 * Loads the user's class rooms from the school management service, groups them by AppClassName
 * into a bindable collection, and opens the detail or add screens. Initialize,
 * FetchClassRoomsCommand and a successful add all run FetchClassRooms. Its continuation assigns
 * GroupedClassRooms, whose setter then updates IsNotFound and IsRefreshing.
 */
using CalreRel.Core.Models.SchoolManagement;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmHelpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Command = Xamarin.Forms.Command;

namespace CalreRel.Core.ViewModels.SchoolManagement
{
    public partial class ClassRoomsViewModel : BaseViewModel
    {
        private ClassRoomModel _classRoom;
        private ObservableCollection<Grouping<string,ClassRoomModel>> _groupedClassRooms;
        private bool _isNotFound;
        private bool _isRefreshing;
        private ISchoolManageService _schoolManageService;


        public ClassRoomsViewModel(IMvxNavigationService navigationService, ISchoolManageService schoolManageService)
        {
            _navigationService = navigationService;
            _schoolManageService = schoolManageService;
        }

        public override async Task Initialize() => await FetchClassRooms();

        #region Properties
        public ClassRoomModel ClassRoom
        {
            get => _classRoom;
            set
            {
                // Setting a room runs the selection command and then sets ClassRoom to null. That
                // nested call raises a change with null and stops at the null check, so the
                // selection clears and the same room can be chosen again.
                if (Equals(_classRoom, value)) return;
                _classRoom = value;
                RaisePropertyChanged(() => ClassRoom);
                if (_classRoom == null) return;
                ClassRoomSelectedCommand.Execute(_classRoom);
                ClassRoom = null;
            }
        }

        /// <summary>
        /// Each read of this property builds a new command instance.
        /// </summary>
        public ICommand ClassRoomSelectedCommand => new Xamarin.Forms.Command<ClassRoomModel>(async (ClassRoomModel model) => await ClassRoomSelected(model));
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value) return;
                SetProperty(ref _isRefreshing, value);
            }
        }
        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value) return;
                SetProperty(ref _isNotFound, value);
            }
        }
        public ICommand FetchClassRoomsCommand => new Command(async () => await FetchClassRooms());
        public ICommand AddClassRoomCommand => new MvvmHelpers.Commands.Command(async () =>
        {
            // The add screen receives true and returns a bool, and only a true result reloads the
            // list.
            if (await _navigationService.Navigate<AddClassRoomViewModel, bool, bool>(true))
            {
                await FetchClassRooms();
            }
        });

        /// <summary>
        /// The ClassRoom setter calls this through ClassRoomSelectedCommand with a non-null room
        /// only. Just the room's Id is passed to the detail view model.
        /// </summary>
        private async Task ClassRoomSelected(ClassRoomModel selectedClassRoom)
        {
            await _navigationService.Navigate<ClassRoomDetailViewModel, int>(selectedClassRoom.Id);
        }

        public ObservableCollection<Grouping<string, ClassRoomModel>> GroupedClassRooms
        {
            get => _groupedClassRooms;
            set
            {
                if (Equals(_groupedClassRooms, value)) return;
                SetProperty(ref _groupedClassRooms, value);
                // Both a null and an empty collection set IsNotFound to true. Any new result,
                // successful or not, turns IsRefreshing off.
                IsNotFound = value == null || !value.Any();
                IsRefreshing = false;
            }
        }
        #endregion

        #region Methods
        private async Task FetchClassRooms()
        {
            try
            {
                // If GetUserClassRooms faults, reading res.Result throws inside the continuation.
                // Awaiting the continuation rethrows it, so the catch below assigns an empty
                // collection.
                await _schoolManageService.GetUserClassRooms().ContinueWith(res =>
                {
                    if (res.IsCompleted && res.Result != null)
                    {
                        // For rooms with AppClassName A, B, A, this gives two groups, A with two
                        // rooms followed by B. Groups keep first-seen order and are not sorted.
                        var sorted = from classGroup in res.Result.GroupBy(classRoom => classRoom.AppClassName)
                                     select new Grouping<string, ClassRoomModel>(classGroup.Key, classGroup);
                        var temp = new ObservableCollection<Grouping<string, ClassRoomModel>>(sorted);
                        GroupedClassRooms = temp;
                    }
                    else
                    {
                        // A null result becomes an empty collection, so IsNotFound ends up true.
                        GroupedClassRooms = new ObservableCollection<Grouping<string, ClassRoomModel>>();
                    }
                });
            }
            catch (Exception) { GroupedClassRooms = new ObservableCollection<Grouping<string, ClassRoomModel>>();}
        }
        #endregion
    }
}
