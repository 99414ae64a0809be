/*
 * Keyed storage for reference-type values: get or set by string key, remove one key, or clear
 * everything.
 */
namespace CalreRel.Core.Services.Interfaces
{
    public interface IAppSettings
    {
        TResult GetValue<TResult>(string key) where TResult : class;
        void SetValue<TResult>(string key, TResult value) where TResult : class;
        void RemoveValue(string key);
        void Clear();
    }
}
