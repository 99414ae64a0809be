using System;
using System.Linq;

namespace CalreRel.Core.Helpers
{
    /// <summary>
    /// URL helpers of RestClient: an object's non-null public properties as a query string, and
    /// the https form of an address.
    /// </summary>
    public static class UrlHelper
    {
        public static string ToQueryString(object data)
        {
            if (data == null)
                return string.Empty;
            return string.Join("&", data.GetType().GetProperties()
                .Select(p => (p.Name, Value: p.GetValue(data)))
                .Where(p => p.Value != null)
                .Select(p => Uri.EscapeDataString(p.Name) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }

        public static string ToSecureUrl(string url) =>
            url != null && url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ? "https://" + url.Substring(7) : url;
    }
}
