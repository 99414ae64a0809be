/*
 * Loads one contact record from the contact service and exposes it as bindable properties for a
 * contact page with a map. Initialize fetches the record, copies its text fields into properties,
 * parses latitude and longitude into a map Position, adds a pin there, and sets the Show flags
 * from which fields are non-empty. RefreshCommand simply reruns Initialize, which clears
 * IsRefreshing whether loading succeeds or fails. The phone and email commands hand tel: and
 * mailto: URIs built from the current properties to the platform launcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace CalreRel.Core.ViewModels.Contact
{
    public class ContactViewModel : BaseViewModel
    {
        /// <summary>
        /// Injected dependency, read only by Initialize.
        /// </summary>
        private readonly IContactService _contactService;
        /// <summary>
        /// Created in the constructor so Initialize can add a pin without first checking for null.
        /// </summary>
        private ObservableCollection<Pin> _pinCollection;
        private Position _position;
        private string _address;
        private string _phoneNumber;
        private string _email;
        private string _faxNumber;
        private bool _showAddress;
        private bool _showEmail;
        private bool _showPhoneNumber;
        private bool _showFaxNumber;

        /// <summary>  
        ///  Initializes a new instance of the ContactViewModel class.  
        /// </summary>  
        /// <param name="contactService">Contact information service</param>  
        public ContactViewModel(IContactService contactService)
        {
            _pinCollection = new ObservableCollection<Pin>();
            _contactService = contactService;
        }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                // Returning early avoids raising a change notification when the value is
                // unchanged.
                if (_isRefreshing == value) return;

                SetProperty(ref _isRefreshing, value);
            }
        }

        /// <summary>
        /// A new Command is built on each read of the property; executing it runs the whole
        /// Initialize sequence again.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => await Initialize());
        /// <summary>
        /// The four Show flags are written only by Initialize, each true when the matching contact
        /// field is neither null nor empty.
        /// </summary>
        public bool ShowAddress
        {
            get => _showAddress;
            set
            {
                if (value == _showAddress) return;
                _showAddress = value;
                RaisePropertyChanged(() => ShowAddress);
            }
        }

        public bool ShowEmail
        {
            get => _showEmail;
            set
            {
                if (value == _showEmail) return;
                _showEmail = value;
                RaisePropertyChanged(() => ShowEmail);
            }
        }

        public bool ShowPhoneNumber
        {
            get => _showPhoneNumber;
            set
            {
                if (value == _showPhoneNumber) return;
                _showPhoneNumber = value;
                RaisePropertyChanged(() => ShowPhoneNumber);
            }
        }

        public bool ShowFaxNumber
        {
            get => _showFaxNumber;
            set
            {
                if (value == _showFaxNumber) return;
                _showFaxNumber = value;
                RaisePropertyChanged(() => ShowFaxNumber);
            }
        }

        /// <summary>  
        ///  Gets contact info and initialises map  
        /// </summary>  
        public override async Task Initialize()
        {
            // Any exception from the service call or from number parsing ends in the catch below;
            // properties assigned before the failure keep their new values.
            try
            {
                var contact = await _contactService.GetContactInfo();
                Address = contact.Address;
                PhoneNumber = contact.PhoneNumber;
                Email = contact.EmailAddress;
                FaxNumber = contact.FaxNumber;
                // InvariantCulture makes "51.5" parse as 51.5 even on devices whose culture uses a
                // comma as the decimal separator; a non-numeric string throws FormatException.
                Position = new Position(Convert.ToDouble(contact.Latitude, CultureInfo.InvariantCulture),
                    Convert.ToDouble(contact.Longitude, CultureInfo.InvariantCulture));

                // The label falls back to the address when the title is null or empty, so a title
                // "" with address "1 Main St" gives the label "1 Main St". The collection is not
                // cleared first, so each successful run appends another pin.
                PinCollection.Add(new Pin
                {
                    Position = Position,
                    Type = PinType.Place,

                    Label = string.IsNullOrEmpty(contact.Title) ? contact.Address : contact.Title,
                    Address = contact.Address
                });
                // These flags are computed from the fetched record, which holds the same values
                // just copied into the properties.
                ShowAddress = !string.IsNullOrEmpty(contact.Address);
                ShowEmail = !string.IsNullOrEmpty(contact.EmailAddress);
                ShowPhoneNumber = !string.IsNullOrEmpty(contact.PhoneNumber);
                ShowFaxNumber = !string.IsNullOrEmpty(contact.FaxNumber);

                // Cleared before the base call so the refresh indicator stops once the data is in
                // place.
                IsRefreshing = false;

                await base.Initialize();
            }
            catch
            {
                // The exception is swallowed; only the refresh indicator is reset, and
                // base.Initialize is skipped.
                IsRefreshing = false;
            }
        }

        public Position Position
        {
            get => _position;
            set
            {
                // Position is compared by its latitude and longitude values.
                if (_position == value) return;

                SetProperty(ref _position, value);
            }
        }

        public ObservableCollection<Pin> PinCollection
        {
            get => _pinCollection;
            set
            {
                // ObservableCollection uses reference equality here, so only assigning a different
                // instance raises a notification.
                if (Equals(_pinCollection, value)) return;

                SetProperty(ref _pinCollection, value);
            }
        }
        public string Address
        {
            get => _address;
            set
            {
                // Ordinal comparison treats a change of letter case as a new value.
                if (string.Equals(_address, value, StringComparison.Ordinal)) return;

                SetProperty(ref _address, value);
            }
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (string.Equals(_phoneNumber, value, StringComparison.Ordinal)) return;

                SetProperty(ref _phoneNumber, value);
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal)) return;

                SetProperty(ref _email, value);
            }
        }

        public string FaxNumber
        {
            get => _faxNumber;
            set
            {
                if (string.Equals(_faxNumber, value, StringComparison.Ordinal)) return;

                SetProperty(ref _faxNumber, value);
            }
        }

        /// <summary>
        /// PhoneNumber is read when the command executes, not when the command is created.
        /// </summary>
        public ICommand PhoneCommand => new Command(async () => await Launcher.OpenAsync(new Uri($"tel:{PhoneNumber}")));
        public ICommand EmailCommand => new Command(async () => await Launcher.OpenAsync(new Uri($"mailto:{Email}")));
    }
}
