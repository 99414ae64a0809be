/*
 * Drives a cascading province, district and school picker and hands the chosen school back to the
 * screen that navigated here. Initialize starts loading provinces. Choosing a province clears the
 * district and school state and loads districts. Choosing a district loads that district's schools
 * into AllSchools and a copy into Schools. FilterString narrows Schools from AllSchools word by
 * word, and IsNotFound tracks whether Schools is empty. Picking an item through School, or adding
 * one through AddSchoolCommand, labels it with the province and district text and closes with that
 * item as the result, while CloseCommand closes without one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MvvmCross.Navigation;
using AsyncCommand = MvvmHelpers.Commands.AsyncCommand;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using Acr.UserDialogs;
using CalreRel.Core.Models.Common;
using CalreRel.Core.Services.Interfaces;

namespace CalreRel.Core.ViewModels.Account
{
	/// <summary>
	/// Navigated to with a bool parameter and closed with a SelectListItem result, which is the
	/// item passed to Close in the selection and add commands.
	/// </summary>
	public class SchoolPickerViewModel : BaseViewModel<bool, SelectListItem>
	{
        readonly IMvxNavigationService _navigationService;
        readonly IAccountService _accountService;

		public SchoolPickerViewModel(IMvxNavigationService navigationService, IAccountService accountService)
		{
			_navigationService = navigationService;
			_accountService = accountService;

        }

        public override void Prepare(bool parameter)
        {

		}

        string _filterString;

        public string FilterString
        {
            get { return _filterString; }
            set
            {
                // The comparison is ordinal, so a change in case alone counts as a new value and
                // reruns Search.
                if (string.Equals(_filterString, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref _filterString, value);

                Search();
            }
        }

        bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                if (_isRefreshing == value)
                    return;

                SetProperty(ref _isRefreshing, value);
                
            }
        }

        void Search()
        {
            IsRefreshing = true;

            if (AllSchools == null)
                return;

            if (!AllSchools.Any())
                return;

            // Empty pieces are dropped, so a filter of only spaces gives an empty array, and All()
            // over an empty array keeps every school.
            var filterTexts = string.IsNullOrEmpty(FilterString) ? null : FilterString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // Each word must appear somewhere in the item text, case-insensitively, under the
            // current culture. For example, "north high" keeps "North Hill High" but drops "North
            // Park", which lacks "high".
            Schools = filterTexts == null ?
                     AllSchools.ToList() : AllSchools.Where(c => filterTexts.All(f => CultureInfo.CurrentCulture.CompareInfo.IndexOf(c.Text, f, CompareOptions.IgnoreCase) >= 0)).ToList();
   
            IsRefreshing = false;
        }

        bool _isNotFound;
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

        SelectListItem _school;

        public SelectListItem School
        {
            get { return _school; }
            set
            {
                // Once the setter gets past this check, it reports the new selection to the view
                // before acting on it.
                if (Equals(_school, value))
                    return;

                _school = value;
                RaisePropertyChanged(() => School);

                if (_school == null)
                    return;

                // The selection is handed to the command, which builds the label and closes the
                // view model with this item.
                SchoolSelectedCommand.Execute(_school);

                // Resetting to null re-enters this setter, which raises the change and then stops
                // at the null check, so the command runs only once per pick.
                School = null;
            }
        }

        public ICommand SchoolSelectedCommand
        {
            get
            {
                // Each read of the property builds a new Command instance.
                return new Command<SelectListItem>(async (SelectListItem school) =>
                {
                    // The label joins the province, district and school text with " - ". It reads
                    // both SelectedProvince and SelectedDistrict, so both must already be chosen.
                    school.Definition = SelectedProvince.Text + " - " + SelectedDistrict.Text + " - " + school.Text;
                    await _navigationService.Close(this, school);
                });
            }
        }

        public ICommand AddSchoolCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    // An empty or null SchoolName never reaches the service. The user sees a toast
                    // instead.
                    if (!string.IsNullOrEmpty(SchoolName))
                    {
                        // The new school is created under the selected district's IntValue. A null
                        // result means the add failed, and the picker stays open.
                        var result = await _accountService.AddSchool(SelectedDistrict.IntValue, SchoolName);

                        if (result != null)
                        {
                            result.Definition = SelectedProvince.Text + " - " + SelectedDistrict.Text + " - " + result.Text;
                            await _navigationService.Close(this, result);
                        }
                        else
                        {
                            UserDialogs.Instance.Toast("Okul eklenemedi!");
                        }
                    }
                    else
                    {
                        UserDialogs.Instance.Toast("Okul adı boş bırakılamaz!");
                    }
                });
            }
        }


        List<SelectListItem> _schools;
		public List<SelectListItem> Schools
		{
			get { return _schools; }
			set
			{
				if (Equals(_schools, value))
					return;
				SetProperty(ref _schools, value);
                // A null or empty list sets IsNotFound to true, so every assignment here,
                // including the filter result, updates that flag.
                IsNotFound = value == null || !value.Any();
            }
		}

        ObservableCollection<SelectListItem> _allSchools;
        
        public ObservableCollection<SelectListItem> AllSchools
		{
			get { return _allSchools; }
			set
			{
				if (Equals(_allSchools, value))
					return;
				_allSchools = value;
				RaisePropertyChanged(() => AllSchools);
			}
		}

		public override Task Initialize()
		{
			// LoadInitialData is wrapped in MvxNotifyTask so the view can bind to its running,
			// completed or faulted state.
			LoadInitialDataTask = MvxNotifyTask.Create(LoadInitialData);

			// Initialize returns an already completed task, so it does not wait for the provinces
			// to arrive.
			return Task.FromResult(0);
		}

        public ICommand CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await _navigationService.Close(this);
                });
            }
        }

        MvxNotifyTask _loadInitialDataTask;
		
        public MvxNotifyTask LoadInitialDataTask
		{
			get { return _loadInitialDataTask; }
			private set
			{
				if (Equals(_loadInitialDataTask, value))
					return;
				_loadInitialDataTask = value;
				RaisePropertyChanged(() => LoadInitialDataTask);
			}
		}

        async Task LoadInitialData()
        {
            // Both dependent pickers start disabled and are enabled later, one step at a time, by
            // the province and district setters.
            DistrictPickerEnabled = false;
            SchoolPickerEnabled = false;
            Provinces = await _accountService.GetProvinces();
        }

        ObservableCollection<SelectListItem> _provinces;

        public ObservableCollection<SelectListItem> Provinces
        {
            get { return _provinces; }
            set
            {
                if (Equals(_provinces, value))
                    return;

                SetProperty(ref _provinces, value);
            }
        }

        SelectListItem _selectedProvince;

        public SelectListItem SelectedProvince
        {
            get { return _selectedProvince; }
            set
            {
                if (Equals(_selectedProvince, value))
                    return;

                SetProperty(ref _selectedProvince, value);
                // The backing field is written directly so the SelectedDistrict setter does not
                // run, because that setter would start a school lookup for a null district.
                _selectedDistrict = null;
                RaisePropertyChanged(() => SelectedDistrict);
                SchoolPickerEnabled = false;
                AllSchools = null;
                Schools = null;
                // Assigning Schools = null above sets IsNotFound to true. It is cleared here, so
                // no not-found state shows before a district is chosen.
                IsNotFound = false;
                // The call is not awaited. The district picker is enabled right away, and
                // Districts is filled when the request completes.
                GetDistricts();
                DistrictPickerEnabled = true;
            }
        }

        async Task GetDistricts()
        {
            Districts = await _accountService.GetDistricts(SelectedProvince.IntValue);
        }

        bool _districtPickerEnabled;

        public bool DistrictPickerEnabled
        {
            get { return _districtPickerEnabled; }
            set
            {
                if (_districtPickerEnabled == value)
                    return;

                SetProperty(ref _districtPickerEnabled, value);
            }
        }

        private SelectListItem _selectedDistrict;

        public SelectListItem SelectedDistrict
        {
            get { return _selectedDistrict; }
            set
            {
                if (Equals(_selectedDistrict, value))
                    return;

                SetProperty(ref _selectedDistrict, value);
                // The call is not awaited, so SchoolPickerEnabled turns true while the schools are
                // still loading.
                GetSchools();
                SchoolPickerEnabled = true;
            }
        }

        ObservableCollection<SelectListItem> _districts;

        public ObservableCollection<SelectListItem> Districts
        {
            get { return _districts; }
            set
            {
                if (Equals(_districts, value))
                    return;

                SetProperty(ref _districts, value);
            }
        }

        async Task GetSchools()
        {
            AllSchools = await _accountService.GetSchools(SelectedDistrict.IntValue);
            // Schools gets a separate List copy, so later filtering replaces Schools and never
            // changes AllSchools.
            Schools = AllSchools.ToList();
        }


        bool _schoolPickerEnabled;
        public bool SchoolPickerEnabled
        {
            get { return _schoolPickerEnabled; }
            set
            {
                if (_schoolPickerEnabled == value)
                    return;

                SetProperty(ref _schoolPickerEnabled, value);
            }
        }

        string _schoolName;

        public string SchoolName
        {
            get { return _schoolName; }
            set
            {
                if (string.Equals(_schoolName, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref _schoolName, value);
            }
        }

        bool _mySchoolIsNotInList;

        public bool MySchoolIsNotInList
        {
            get { return _mySchoolIsNotInList; }
            set
            {
                if (_mySchoolIsNotInList == value)
                    return;

                SetProperty(ref _mySchoolIsNotInList, value);
                // Raising a change for the command makes bindings read the property again after
                // each toggle.
                RaisePropertyChanged(() => ChechedChanged);
            }
        }


        public ICommand ChechedChanged
        {
            get
            {
                return new Command(() =>
              {
                  // Each run flips the flag, and the setter then notifies both the flag and this
                  // command.
                  MySchoolIsNotInList = !MySchoolIsNotInList;
              });
            }
        }

    }
}
