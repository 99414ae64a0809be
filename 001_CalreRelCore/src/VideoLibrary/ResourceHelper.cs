using Xamarin.Forms;

namespace CalreRel.Core.VideoLibrary
{
    /// <summary>
    /// Looks a resource up in the application's merged dictionaries.
    /// </summary>
    public static class ResourceHelper
    {
        public static T Get<T>(string key) =>
            Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) && value is T typed ? typed : default;
    }
}
