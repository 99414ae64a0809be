/*
 * Describes a book's solution contents as a tree of content nodes holding tests, with page labels
 * and display styling chosen by whether a node is a root.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CalreRel.Core.Converters;
using Xamarin.Forms;

namespace CalreRel.Core.Models.Solution
{
    public class SolutionTestModel
    {
        public int TestId { get; set; }

        public string TestName { get; set; }

        /// <summary>
        /// For example StartPage 12 gives "Sayfa 12", and a null StartPage gives "Sayfa  - ".
        /// </summary>
        public string TPage => "Sayfa " + (StartPage.HasValue ? StartPage.Value.ToString() : " - ");

        public int? StartPage { get; set; }

        public int? EndPage { get; set; }

        public int? BookLetType { get; set; }

        public bool AreSolutionsPublished { get; set; }

        public SolutionContentModel Content { get; set; }
    }

    public class SolutionContentModel
    {
        public int ContentId { get; set; }

        public string ContentName { get; set; }

        /// <summary>
        /// First character of ContentName, or null when the name is null or empty.
        /// </summary>
        public char? ShortName
        {
            get
            {
                if (!string.IsNullOrEmpty(ContentName))
                {
                    return ContentName[0];
                }

                return null;
            }
        }

        /// <summary>
        /// For example ContentName "Unit" and StartPage 5 give "Unit Sayfa 5".
        /// </summary>
        public string BcTitle => ContentName + " " + BcPage;

        public string BcPage => "Sayfa " + (StartPage.HasValue ? StartPage.Value.ToString() : " - ");

        public int? StartPage { get; set; }

        public int? EndPage { get; set; }

        public List<SolutionTestModel> Tests { get; set; }

        public int? ParentBookContentId { get; set; }

        /// <summary>
        /// A root has no parent and no tests; Tests must be non-null, since Any on a null list
        /// throws.
        /// </summary>
        public bool IsRoot => !this.ParentBookContentId.HasValue && !this.Tests.Any();

        /// <summary>
        /// Root rows get the light background RGB 236, 239, 241; other rows are transparent.
        /// </summary>
        public System.Drawing.Color BackgroundColor => this.IsRoot ? System.Drawing.Color.FromArgb(236, 239, 241) : System.Drawing.Color.Transparent;

        public FontAttributes FontAttributes => this.IsRoot ? FontAttributes.Bold : FontAttributes.None;

        public double FontSize => this.IsRoot ? 14 : 12;

        /// <summary>
        /// Non-root rows are indented 20 units from the left.
        /// </summary>
        public Thickness Padding => this.IsRoot ? 0 : new Thickness(20, 0, 0, 0);

        public int DisplayOrder { get; set; }
    }
}
