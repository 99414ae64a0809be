using System.Collections.Generic;
using System.Linq;
using CalreRel.Core.Models.Test;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Books
{
    /// <summary>
    /// A chapter or section of a book's contents. Root entries are chapter headings and are drawn
    /// larger and bold; the others show their page number and, when they hold tests, a test icon.
    /// </summary>
    public class BookContent
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int? PageNo { get; set; }
        public bool IsRoot { get; set; }
        public List<TestModel> Tests { get; set; } = new List<TestModel>();

        public bool HasTest => Tests != null && Tests.Any();

        public double FontSize => IsRoot ? 16 : 14;

        public FontAttributes FontAttributes => IsRoot ? FontAttributes.Bold : FontAttributes.None;
    }
}
