/*
 * Loads contact details from the contact service into a bindable view model: address, phone, email
 * and fax strings, a map position with a pin, and flags saying which fields hold data. Initialize,
 * also run by RefreshCommand, fetches the model, copies its fields, parses the coordinates, adds a
 * pin and sets the flags, then clears IsRefreshing. The property setters return early on unchanged
 * values before calling SetProperty or RaisePropertyChanged. The phone and email commands pass the
 * current strings to the platform launcher as tel: and mailto: URIs.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;

using CalreRel.Core.Models.Contact;
using CalreRel.Core.Services;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Essentials;

namespace CalreRel.Core.ViewModels.Contact
{
    public class ContactViewModel : BaseViewModel
    {
        private readonly IContactService _contactService;
        private bool _isRefreshing;
        private bool _showAddress;
        private bool _showEmail;
        private bool _showPhoneNumber;
        private bool _showFaxNumber;
        private Position _position;
        private ObservableCollection<Pin> _pinCollection;
        private string _address;
        private string _phoneNumber;
        private string _email;
        private string _faxNumber;

        public ContactViewModel(IContactService contactService)
        {
            // The collection exists from construction, so a bound map has a non-null source before
            // Initialize runs, and Initialize adds to this instance rather than replacing it.
            _pinCollection = new ObservableCollection<Pin>();
            _contactService = contactService;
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
        /// <summary>
        /// Each read of this property builds a new Command, and each execution reruns the whole
        /// Initialize sequence.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => await Initialize());
        public bool ShowAddress
        {
            get => _showAddress;
            set
            {
                if (_showAddress == value)
                {
                    return;
                }

                _showAddress = value;
                RaisePropertyChanged(() => ShowAddress);
            }
        }

        public bool ShowEmail
        {
            get => _showEmail;
            set
            {
                if (_showEmail == value)
                {
                    return;
                }

                _showEmail = value;
                RaisePropertyChanged(() => ShowEmail);
            }
        }
        public bool ShowPhoneNumber
        {
            get => _showPhoneNumber;
            set
            {
                if (_showPhoneNumber == value)
                {
                    return;
                }

                _showPhoneNumber = value;
                RaisePropertyChanged(() => ShowPhoneNumber);
            }
        }
        public bool ShowFaxNumber
        {
            get => _showFaxNumber;
            set
            {
                if (_showFaxNumber == value)
                {
                    return;
                }

                _showFaxNumber = value;
                RaisePropertyChanged(() => ShowFaxNumber);
            }
        }
        /// <summary>
        /// Any exception from the service or from parsing is swallowed. IsRefreshing is still
        /// cleared, and properties assigned before the failing step keep their new values.
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                var contactModel = await _contactService.GetContactInfo();

                Address = contactModel.Address;
                PhoneNumber = contactModel.PhoneNumber;
                Email = contactModel.EmailAddress;
                FaxNumber = contactModel.FaxNumber;
                // The invariant culture makes "51.5" parse as 51.5 even on a device whose locale
                // uses a comma decimal separator. A null coordinate string converts to 0, while
                // malformed text throws into the catch below.
                Position = new Position(Convert.ToDouble(contactModel.Latitude, CultureInfo.InvariantCulture), Convert.ToDouble(contactModel.Longitude, CultureInfo.InvariantCulture));
                // The label falls back to the address when the title is null or empty. For
                // example, title "" with address "Main St 1" gives the label "Main St 1".
                PinCollection.Add(new Pin { Position = Position, Type = PinType.Place, Label = string.IsNullOrEmpty(contactModel.Title) ? contactModel.Address : contactModel.Title, Address = contactModel.Address });

                // Null and empty strings both count as absent, so the view can hide a row whose
                // field has no data.
                ShowAddress = !string.IsNullOrEmpty(contactModel.Address);
                ShowEmail = !string.IsNullOrEmpty(contactModel.EmailAddress);
                ShowPhoneNumber = !string.IsNullOrEmpty(contactModel.PhoneNumber);
                ShowFaxNumber = !string.IsNullOrEmpty(contactModel.FaxNumber);

                // The refresh flag is cleared before base.Initialize is awaited, so a refresh
                // indicator stops without waiting for the base class.
                IsRefreshing = false;

                await base.Initialize();
            }
            catch (Exception)
            {
                IsRefreshing = false;
            }
        }

        public Position Position
        {
            get => _position;
            set
            {
                // Position compares both coordinates, so assigning the same location again raises
                // no change notification.
                if (_position == value)
                {
                    return;
                }

                SetProperty(ref _position, value);
            }
        }
        public ObservableCollection<Pin> PinCollection
        {
            get => _pinCollection;
            set
            {
                // Equals compares the collections by reference, so only assigning a different
                // collection instance notifies bindings.
                if (Equals(_pinCollection, value))
                {
                    return;
                }

                SetProperty(ref _pinCollection, value);
            }
        }

        public string Address
        {
            get => _address;
            set
            {
                // The comparison is ordinal and case-sensitive, and two nulls count as equal, so
                // re-assigning null is skipped.
                if (string.Equals(_address, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref _address, value);
            }      
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (string.Equals(_phoneNumber, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetProperty(ref _phoneNumber, value);
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref _email, value);
            }
        }

        public string FaxNumber
        {
            get => _faxNumber;
            set
            {
                if (string.Equals(_faxNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref _faxNumber, value);
            }
        }

        /// <summary>
        /// PhoneNumber is read when the command executes, not when the command is created, so it
        /// uses the value loaded by the latest Initialize.
        /// </summary>
        public ICommand PhoneCommand => new Command(async () => await Launcher.OpenAsync(new Uri("tel:" + PhoneNumber)));
        public ICommand EmailCommand => new Command(async () => await Launcher.OpenAsync(new Uri("mailto:" + Email)));
    }
}
