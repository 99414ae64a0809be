/*
 * Stores class-typed values in Xamarin.Essentials Preferences as JSON text, using the MvvmCross
 * IMvxJsonConverter resolved from the IoC container on each call. Reads return null for a missing
 * key, a stored null or text that fails to deserialize. Failures while writing, removing or
 * clearing are only logged.
 */
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Base;
using Xamarin.Essentials;

namespace CalreRel.Core.Services.Implementations
{
    public class AppSettings : Interfaces.IAppSettings
    {
        public TResult GetValue<TResult>(string key)
                where TResult : class
        {
            if (!Preferences.ContainsKey(key))
            {
                return default(TResult);
            }
            // The string cast selects the string overload of Get, so the stored JSON comes back as
            // raw text for the converter.
            string value = Preferences.Get(key, (string)null);
            try
            {
                var jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                return value == null ? default(TResult) : jsonConverter.DeserializeObject<TResult>(value);
            }
            catch (System.Exception exc)
            {
                Logs.Log(exc);
                // Unlike the other members, a read failure is also shown to the user, besides
                // being logged.
                UserDialogs.Instance.Toast("Hata oluştu");
                return default(TResult);
            }
        }

        public void SetValue<TResult>(string key, TResult value) where TResult : class
        {
            try
            {
                var jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                string stringValue = jsonConverter.SerializeObject(value);
                Preferences.Set(key, stringValue);
            }
            catch (System.Exception exc)
            {
                Logs.Log(exc);
            }
        }

        public void RemoveValue(string key)
        {
            try
            {
                if (Preferences.ContainsKey(key))
                {
                    Preferences.Remove(key);
                }
            }
            catch (System.Exception exc)
            {
                Logs.Log(exc);
            }
        }

        public void Clear()
        {
            try
            {
                // Removes every key in the app's preferences, not just the ones written through
                // SetValue.
                Preferences.Clear();
            }
            catch (System.Exception exc)
            {
                Logs.Log(exc);
            }
        }
    }
}
