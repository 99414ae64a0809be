/*
 * Loads the list of score types from the calculate-score service when the view model initializes
 * and exposes it as an observable collection. Setting CalculateScoreModel to a non-null item runs
 * the select command with that item, which navigates to CalculateViewModel, and then clears the
 * selection back to null. Assigning the collection recalculates IsNotFound and turns IsRefreshing
 * off.
 */
using CalreRel.Core.Models.CalculateScore;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.CalculateScore
{
    public class ScoreTypesViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ICalculateScoreService _calculateScoreService;

        private bool _isRefreshing;
        private bool _isNotFound;
        private CalculateScoreModel _calculateScoreModel;
        private ObservableCollection<CalculateScoreModel> _calculateScoreModels;

        public ScoreTypesViewModel(IMvxNavigationService navigationService, ICalculateScoreService calculateScoreService)
        {
            _navigationService = navigationService;
            _calculateScoreService = calculateScoreService;
        }
        /// <summary>
        /// Any exception during loading is caught here, so CalculateScoreModels stays unset and
        /// IsNotFound keeps its default of false.
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                await base.Initialize();

                await Task.Delay(100);

                var measureModels = await _calculateScoreService.GetCalculateScoreModels(1);
                // Assigning through the property rather than the field raises change notification
                // and updates IsNotFound and IsRefreshing.
                CalculateScoreModels = new ObservableCollection<CalculateScoreModel>(measureModels);
            }
            catch (Exception)
            {
            }
        }

        #region Properties

        #region Ekranı öğelerin durumu.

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
        #endregion

        #region Seçilen puan türü.

        public CalculateScoreModel CalculateScoreModel
        {
            get => _calculateScoreModel;
            set
            {
                if (Equals(_calculateScoreModel, value))
                    return;

                _calculateScoreModel = value;

                RaisePropertyChanged(() => CalculateScoreModel);

                // This check ends the nested setter call made by the reset below, so one selection
                // starts only one navigation.
                if (_calculateScoreModel == null)
                    return;

                SelectScoreTypeCommand.Execute(_calculateScoreModel);
                // Resetting through the property raises a second PropertyChanged with null, so the
                // same item can be selected again later.
                CalculateScoreModel = null;
            }
        }

        #endregion

        #region Commandlar
        /// <summary>
        /// A new Command is built on every read, and Execute returns without waiting for the
        /// navigation to finish.
        /// </summary>
        public ICommand SelectScoreTypeCommand => new Command<CalculateScoreModel>(async csm => await SelectScoreType(csm));

        private async Task SelectScoreType(CalculateScoreModel selectedScoreType)
        {
            // The chosen model is passed to CalculateViewModel as its navigation parameter.
            await _navigationService.Navigate<CalculateViewModel, CalculateScoreModel>(selectedScoreType);
        }
        #endregion
        public ObservableCollection<CalculateScoreModel> CalculateScoreModels
        {
            get => _calculateScoreModels;
            set
            {
                if (Equals(_calculateScoreModels, value))
                    return;

                SetProperty(ref _calculateScoreModels, value);

                // A null or an empty list both count as not found. For example, a service result
                // with zero items sets IsNotFound to true.
                IsNotFound = value == null || !value.Any();
                IsRefreshing = false;
            }
        }

        #endregion
    }
}
