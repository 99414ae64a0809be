/*
 * Stores reference-type settings by string key, with per-key removal and a full clear.
 */
namespace CalreRel.Core.Services
{
    public interface IAppSettings
    {
        TResult GetValue<TResult>(string key) where TResult : class;
        void SetValue<TResult>(string key, TResult value) where TResult : class;
        void RemoveValue(string key);
        void Clear();
    }
}
