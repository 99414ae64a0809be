using LiteDB;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace CalreRel.Core.Models.News
{
    /// <summary>A news item; the list groups them by Category. Cached in LiteDB by Id.</summary>
    public class NewsModel
    {
        [BsonId]
        public int Id { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public string Content { get; set; }
        public string ImageUrl { get; set; }
        public string Category { get; set; }

        /// <summary>The HTML Content, ready for a WebView.</summary>
        [BsonIgnore, JsonIgnore]
        public HtmlWebViewSource HtmlSource => new HtmlWebViewSource { Html = Content ?? "" };
    }
}
