/*
 * Decides how a service reacts to a failed call. When offline mode is already on and there is no
 * internet, it returns false at once, optionally after a toast. Otherwise it asks the user with a
 * confirm dialog and returns true if they confirm. If they decline, Settings.UseOffline is set
 * from the current network state.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CalreRel.Core.AppContext;
using Xamarin.Essentials;

namespace CalreRel.Core.Services
{
    public class BaseService
    {
        public async Task<bool> ConnectionProblem(Exception ex, bool showConnectionOfflineMessage = true)
        {
            // The message is chosen by network state: with internet access the failure is reported
            // as a server problem, without it as a missing connection.
            var connectionMessage = IsOnline ? "Sunucu bağlantısı kurulamıyor." : "İnternet bağlantısı yok.";
            if (Settings.UseOffline && !IsOnline)
            {
                if (showConnectionOfflineMessage)
                {
                    UserDialogs.Instance.Toast("Çevrimdışı verilerle çalışılıyor!");
                }
                return false;
            }

            var result = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
            {
                Title = "Bağlantı Problemi",
                Message = connectionMessage,
                OkText = "Tekrar Kontrol Et",
                CancelText = "Çevrimdışı Devam Et"
            });

            if (result)
            {
                return true;
            }

            // Declining while online sets UseOffline to false, so the flag is only switched on
            // when there really is no internet.
            Settings.UseOffline = !IsOnline;
            return false;
        }

        /// <summary>
        /// Only full internet access counts as online; constrained or local-only network access
        /// reads as offline.
        /// </summary>
        public bool IsOnline => Connectivity.NetworkAccess == NetworkAccess.Internet;

        public string DefaultInternetRequiredMessage = "İçerik yüklenemedi. İçeriğin yüklenebilmesi için internet bağlantısı gerekmektedir.";
    }
}
