/*
 * Lets the user toggle classrooms in a grouped list and hands the chosen ones back when the page
 * closes. Prepare stores the classrooms chosen earlier. Initialize then fetches the user's
 * classrooms, marks those whose Id matches a stored one, and groups them by AppClassName. Tapping
 * a row sets ClassRoom, which flips the matching items and rebuilds the groups.
 * SelectClassRoomCommand closes with the selected items, while CloseCommand closes with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.SchoolManagement;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using MvvmHelpers;

namespace CalreRel.Core.ViewModels.SchoolManagement
{
    /// <summary>
    /// Both the navigation parameter and the close result are classroom lists: the earlier
    /// selection goes in and the confirmed selection comes out.
    /// </summary>
    public class ClassRoomPickerViewModel : BaseViewModel<List<ClassRoomModel>, List<ClassRoomModel>>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ISchoolManageService _schoolManageService;

        public ClassRoomPickerViewModel(IMvxNavigationService navigationService, ISchoolManageService schoolManageService)
        {
            _navigationService = navigationService;
            _schoolManageService = schoolManageService;
        }

        public override void Prepare(List<ClassRoomModel> parameter)
        {
            // Prepare runs before Initialize, so the list stored here is in place when
            // FetchClassRooms uses it to pre-mark items. A null parameter is replaced by an empty
            // list.
            SelectedClassRooms = parameter;
            if (SelectedClassRooms == null)
            {
                SelectedClassRooms = new List<ClassRoomModel>();
            }
        }

        public override async Task Initialize()
        {
            await FetchClassRooms();            
        }

        private ClassRoomModel _classRoom;
        public ClassRoomModel ClassRoom
        {
            get => _classRoom;
            set
            {
                if (Equals(_classRoom, value))
                {
                    return;
                }
                _classRoom = value;
                RaisePropertyChanged(() => ClassRoom);
                // Passing null back through this setter re-enters it once. That call stops at the
                // null check, and the cleared binding lets the same row be tapped again.
                if (_classRoom != null)
                {
                    ClassRoomSelectedCommand.Execute(_classRoom);
                    ClassRoom = null;
                }
            }
        }

        private List<ClassRoomModel> _selectedClassRooms;
        public List<ClassRoomModel> SelectedClassRooms
        {
            get => _selectedClassRooms;
            set
            {
                if (Equals(_selectedClassRooms, value))
                {
                    return;
                }
                _selectedClassRooms = value;
                RaisePropertyChanged(() => SelectedClassRooms);
            }
        }

        private List<ClassRoomModel> _allClassRooms;
        public List<ClassRoomModel> AllClassRooms
        {
            get => _allClassRooms;
            set
            {
                if (Equals(_allClassRooms, value))
                {
                    return;
                }
                _allClassRooms = value;
                // Each read of ClassRoomSelectedCommand builds a new Command, so raising it here
                // hands bindings a fresh instance.
                RaisePropertyChanged(() => ClassRoomSelectedCommand);
                RaisePropertyChanged(() => AllClassRooms);
            }
        }

        public ICommand ClassRoomSelectedCommand
        {
            get => new Command<ClassRoomModel>((classRoom) => 
            {
                // Every item sharing the tapped Id is flipped. Group then rebuilds the whole
                // collection rather than updating one row.
                foreach (var cr in AllClassRooms.Where(cr => cr.Id == classRoom.Id)) { cr.IsSelected = !cr.IsSelected; };
                Group();
            });
        }



        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                if (_isRefreshing == value)
                {
                    return;
                }
                SetProperty(ref _isRefreshing, value);
            }
        }

        private bool _isNotFound;
        public bool IsNotFound
        {
            get { return _isNotFound; }
            set
            {
                if (_isNotFound == value)
                {
                    return;
                }
                SetProperty(ref _isNotFound, value);
            }
        }

        public ICommand FetchClassRoomsCommand
        {
            get => new Command(async () => await FetchClassRooms());
        }

        public ICommand SelectClassRoomCommand
        {
            get => new Command(async () => 
            {
                // Once loaded, the result is rebuilt from the grouped items rather than taken from
                // SelectedClassRooms. This way it reflects the taps made on this screen, in group
                // order.
                SelectedClassRooms = GroupedClassRooms?.SelectMany(c => c.Items.Where(x => x.IsSelected)).ToList() ?? SelectedClassRooms;
                await _navigationService.Close(this, SelectedClassRooms);
            });
        }

        async Task ClassRoomSelected(ClassRoomModel selectedClassRoom)
        {
            await _navigationService.Navigate<ClassRoomDetailViewModel, int>(selectedClassRoom.Id);
        }

        private ObservableCollection<Grouping<string, ClassRoomModel>> _groupedClassRooms;
        public ObservableCollection<Grouping<string, ClassRoomModel>> GroupedClassRooms
        {
            get => _groupedClassRooms;
            set
            {
                if (Equals(_groupedClassRooms, value))
                {
                    return;
                }
                SetProperty(ref _groupedClassRooms, value);
                // Any new grouping, including the empty one set on failure, updates the not-found
                // flag and stops the refresh indicator.
                IsNotFound = (value == null) || (!value.Any());
                IsRefreshing = false;
            }
        }

        private async Task FetchClassRooms()
        {
            try
            {
                // ContinueWith also runs when the fetch faults, and a faulted task counts as
                // IsCompleted. Reading Result then rethrows inside the continuation, and awaiting
                // the continuation brings that exception to the catch below.
                await _schoolManageService.GetUserClassRooms().ContinueWith((res) =>
                {
                    if (!res.IsCompleted || res.Result == null)
                    {
                        GroupedClassRooms = new ObservableCollection<Grouping<string, ClassRoomModel>>();
                        return;
                    }
                    AllClassRooms = res.Result;
                    if (SelectedClassRooms != null && SelectedClassRooms.Any())
                    {
                        // Matching items are toggled, not set. For example, with stored Ids {3, 7}
                        // and fetched Ids 1, 3, 7, 9, only 3 and 7 flip. An item that arrives
                        // already marked would therefore end up unselected.
                        foreach (var cr in AllClassRooms.Where(cr => SelectedClassRooms.Select(c => c.Id).Contains(cr.Id))) { cr.IsSelected = !cr.IsSelected; };
                    }
                    Group();
                });
            }
            catch (Exception)
            {
                GroupedClassRooms = new ObservableCollection<Grouping<string, ClassRoomModel>>();
            }
        }

        private void Group()
        {
            // Groups come out in the order each AppClassName first appears. For example, items
            // named A, B, A give group A with two items, then group B with one.
            var sorted = from classRoom in AllClassRooms
                         group classRoom by classRoom.AppClassName into classGroup
                         select new Grouping<string, ClassRoomModel>(classGroup.Key, classGroup);

            GroupedClassRooms = new ObservableCollection<Grouping<string, ClassRoomModel>>(sorted);
        }

        public ICommand CloseCommand
        {
            // Closing with null rather than an empty list lets the caller tell a cancel apart from
            // a confirmed empty selection.
            get => new Command(async () => await _navigationService.Close(this, null));
        }
    }
}
