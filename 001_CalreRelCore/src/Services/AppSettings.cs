/*
 * Stores typed values in Xamarin.Essentials Preferences as JSON strings, resolving the MvvmCross
 * IMvxJsonConverter from the IoC container on each read and write. SetValue serializes, GetValue
 * deserializes, and RemoveValue and Clear drop one key or the whole default store.
 */
using System;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Base;
using Xamarin.Essentials;

namespace CalreRel.Core.Services
{
    public class AppSettings : IAppSettings
    {
        /// <summary>
        /// Returns null for a missing key, for a null stored string, or when resolving or
        /// deserializing fails; only the failure case also shows a toast.
        /// </summary>
        public TResult GetValue<TResult>(string key) where TResult : class
        {
            if (!Preferences.ContainsKey(key))
                return default(TResult);

            var jsonValue = Preferences.Get(key, null);
            try
            {
                var converter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                return jsonValue == null ? default(TResult) : converter.DeserializeObject<TResult>(jsonValue);
            }
            catch (Exception)
            {
                UserDialogs.Instance.Toast("Hata oluştu");
                return default(TResult);
            }
        }

        /// <summary>
        /// Not wrapped in try/catch, so a resolve or serialization error reaches the caller.
        /// </summary>
        public void SetValue<TResult>(string key, TResult value) where TResult : class
        {
            var jsonValue = Mvx.IoCProvider.Resolve<IMvxJsonConverter>().SerializeObject(value);
            Preferences.Set(key, jsonValue);
        }

        public void RemoveValue(string key)
        {
            if (Preferences.ContainsKey(key))
            {
                Preferences.Remove(key);
            }
        }

        public void Clear()
        {
            Preferences.Clear();
        }
    }
}
