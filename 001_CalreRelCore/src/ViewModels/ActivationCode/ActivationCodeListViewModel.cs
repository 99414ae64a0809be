/*
 * Lists the user's activation codes and lets the user open, delete or register one. Initialize and
 * the refresh, delete and register actions all reload through FetchData, which sets IsRefreshing,
 * loads codes from the activation code service and assigns a new ActivationCodes collection. That
 * setter then works out IsNotFound and clears IsRefreshing. Setting the ActivationCode property to
 * an item runs the selection command and then resets the property to null. Selection then goes to
 * exam preview, solution content or package detail depending on the code type, unless the code has
 * expired.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using CalreRel.Core.Models.ActivationCode;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using CalreRel.Core.Enums;
using System.Linq;
using CalreRel.Core.Models.Books;
using CalreRel.Core.ViewModels.OnlineExam;
using System.Windows.Input;
using CalreRel.Core.ViewModels.Packages;
using Acr.UserDialogs;
using CalreRel.Core.ViewModels.Solution;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.ActivationCode
{
    public class ActivationCodeListViewModel : BaseViewModel
    {
        private readonly IActivationCodeService _activationCodeService;
        private readonly IMvxNavigationService _navigationService;
        private ActivationCodeModel _activationCode;
        private ObservableCollection<ActivationCodeModel> _activationCodes;

        public ActivationCodeListViewModel(IActivationCodeService activationCodeService,
            IMvxNavigationService navigationService)
        {
            _activationCodeService = activationCodeService;
            _navigationService = navigationService;
        }

        /// <summary>
        /// Awaiting FetchData means initialization completes only after the first list has been
        /// assigned.
        /// </summary>
        public override async Task Initialize()
        {
            await FetchData();
        }

        #region Properties

        public ActivationCodeModel ActivationCode
        {
            get => _activationCode;
            // Works as a one-shot selection trigger: a non-null value runs
            // ActivationCodeSelectedCommand and then sets the property back to null. That second
            // assignment re-enters this setter and raises PropertyChanged with null, and the null
            // check below returns before the command runs again.
            set
            {
                if (Equals(_activationCode, value))
                    return;

                _activationCode = value;
                RaisePropertyChanged(() => ActivationCode);

                if (_activationCode == null)
                    return;

                ActivationCodeSelectedCommand.Execute(_activationCode);
                ActivationCode = null;
            }
        }

        #endregion

        #region Commands
        
        /// <summary>
        /// Each read of these command properties builds a new Command instance. Their handlers are
        /// async void, so Execute returns before navigation, dialogs or service calls finish.
        /// </summary>
        public ICommand ActivationCodeSelectedCommand => new Command<ActivationCodeModel>(activationCode => 
            OnActivationCodeSelected(activationCode));

        public ICommand DeleteCommand => new Command<ActivationCodeModel>(activationCode =>
            DeleteActivationCode(activationCode));



        public ICommand RegisterCodeCommand => new Command<ActivationCodeModel>(activationCode =>
                    RegisterCode(activationCode));

        private bool _isRefreshing;
        /// <summary>
        /// Set to true when FetchData starts and back to false by the ActivationCodes setter once a
        /// collection is assigned.
        /// </summary>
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

        private bool _isNotFound;
        /// <summary>
        /// Never set from outside the class here; the ActivationCodes setter makes it true when the
        /// assigned list is null or empty.
        /// </summary>
        public bool IsNotFound
        {
            get => _isNotFound;

            set
            {
                if (_isNotFound == value)
                    return;
                SetProperty(ref _isNotFound, value);
            }
        }

        public ICommand FetchAllCommand => new Command(() =>
          FetchAll());

        #endregion

        #region Private methods

        /// <summary>
        /// An expired code only shows a toast. For a live Book code, the app navigates to the exam
        /// preview with EntityGuid and a null second value when BookType is TryingExams; a null
        /// BookType is read as the enum's default value. Other books open solution content built
        /// from EntityId and EntityName. Package codes open package detail by EntityId. Lesson and
        /// VideoLesson codes do nothing, and any other type throws ArgumentOutOfRangeException.
        /// </summary>
        private async Task ActivationCodeSelected(ActivationCodeModel activationCode)
        {
            if (!activationCode.IsExpired)
            {
                // ReSharper disable once SwitchStatementMissingSomeCases
                switch (activationCode.ActivationCodeType)
                {
                    case ActivationCodeType.Lesson:
                    case ActivationCodeType.VideoLesson:
                        break;
                    case ActivationCodeType.Book:
                        if (activationCode.BookType.GetValueOrDefault() == BookType.TryingExams)
                        {
                            await _navigationService.Navigate<ExamPreviewViewModel, Tuple<Guid, int?>>(
                                new Tuple<Guid, int?>(activationCode.EntityGuid, null));
                        }
                        else
                        {
                            var book = new BookModel {BookId = activationCode.EntityId, BookName = activationCode.EntityName};
                            await _navigationService.Navigate<SolutionContentViewModel, BookModel>(book);
                        }
                        break;
                    case ActivationCodeType.Package:
                        await _navigationService.Navigate<PackageDetailViewModel, int>(activationCode.EntityId);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
                UserDialogs.Instance.Toast("Aktivasyon kodunuzun kullanım süresi dolmuş.");
        }

        public ObservableCollection<ActivationCodeModel> ActivationCodes
        {
            get => _activationCodes;
            set
            {
                // Assigning the same instance is ignored, which leaves IsNotFound and IsRefreshing
                // unchanged. Each assignment in this class creates a new collection, so it always
                // gets past this check.
                if (Equals(_activationCodes, value))
                    return;
                SetProperty(ref _activationCodes, value);
                IsNotFound = value == null || !value.Any();
                IsRefreshing = false;
            }
        }

        private async Task FetchData()
        {
            IsRefreshing = true;
            // Waits 100 ms after raising IsRefreshing before calling the service.
            await Task.Delay(100);
            try
            {
                // The continuation runs whether GetAll succeeds or faults. If reading the result
                // throws, the awaited continuation task faults. The catch below then assigns an
                // empty collection, so IsRefreshing is still cleared and IsNotFound becomes true.
                await _activationCodeService.GetAll().ContinueWith(res =>
                    OnActivationCodesFetched(res));
            }
            catch (Exception)
            {
                ActivationCodes = new ObservableCollection<ActivationCodeModel>();
            }
        }

        private async void OnActivationCodeSelected(ActivationCodeModel activationCode)
        {
            await ActivationCodeSelected(activationCode);
        }
        private async void DeleteActivationCode(ActivationCodeModel activationCode)
        {
            // Nothing happens if the user declines. After a successful delete, the list is
            // reloaded before the service's description is shown; a failed delete shows no
            // message.
            if (!await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
            {
                Message = "Bu kaydı silmek istediğine emin misin?",
                OkText = T("common_yes"),
                CancelText = T("common_no")
            })) return;
            var resdel = await _activationCodeService.Delete(activationCode.UserACtivationId);
            if (resdel.IsSuccess)
            {
                await FetchData();
                UserDialogs.Instance.Toast(resdel.Description);
            }

        }

        private async void RegisterCode(ActivationCodeModel activationCode)
        {
            var promptResult = await UserDialogs.Instance.PromptAsync(new PromptConfig()
            {
                InputType = InputType.Number,
                OkText = "Tamam",
                CancelText = "İptal",
                Title = "Aktivasyon Kodunuzu Giriniz"
            });

            // Cancelling the prompt or submitting empty text ends here without calling the
            // service.
            if (!promptResult.Ok) return;

            if (string.IsNullOrEmpty(promptResult.Text)) return;

            var res =
                await _activationCodeService.RegisterCode(new RegisterActivationCodeModel { Code = promptResult.Text });
            // The service's description is shown for both success and failure, but only a success
            // reloads the list.
            UserDialogs.Instance.Toast(res.Description);
            if (res.IsSuccess)
            {
                await FetchData();
            }
        }

        private async void FetchAll()
        {
            await FetchData();
        }

        private void OnActivationCodesFetched(Task<List<ActivationCodeModel>> res)
        {
            // An unfinished task or a null result is turned into an empty collection, so the view
            // shows the not-found state instead of a null list.
            if (!res.IsCompleted || res.Result == null)
            {
                ActivationCodes = new ObservableCollection<ActivationCodeModel>();
                return;
            }

            ActivationCodes = new ObservableCollection<ActivationCodeModel>(res.Result);
        }
        #endregion
    }
}
