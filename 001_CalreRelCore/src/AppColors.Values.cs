/*
 * Holds the app's colours as settable static properties, split across a partial class. Twelve of
 * them get no value in this part, and six start with the fixed values written here. Every property
 * has a public setter, so any of them can be replaced at run time, and later reads see the new
 * colour.
 */
using Xamarin.Forms;

namespace CalreRel.Core
{
    /// <summary>
    /// The colours themselves; the static constructor sets the theme ones and MainService replaces
    /// them with the server's when its settings name any.
    /// </summary>
    public static partial class AppColors
    {
        public static Color PrimaryColor { get; set; }
        public static Color PrimaryDarkColor { get; set; }
        public static Color AccentColor { get; set; }
        public static Color ExamOddColor { get; set; }
        public static Color ExamEvenColor { get; set; }
        public static Color ExamNullEvenColor { get; set; }
        public static Color ExamNullOddColor { get; set; }
        public static Color TrueQuestionColor { get; set; }
        public static Color WrongQuestionColor { get; set; }
        public static Color NullQuestionColor { get; set; }
        public static Color NetQuestionColor { get; set; }
        public static Color ResultBgColor { get; set; }
        /// <summary>
        /// Color.FromHex reads these "#rrggbb" strings. The values only seed the properties: any
        /// assignment replaces them like the others.
        /// </summary>
        public static Color PageBackgroundColor { get; set; } = Color.FromHex("#f5f5f5");
        public static Color PrimaryLightColor { get; set; } = Color.FromHex("#62efff");
        public static Color PrimaryTextColor { get; set; } = Color.White;
        public static Color SecondaryColor { get; set; } = Color.FromHex("#ff8a50");
        public static Color SecondaryLightColor { get; set; } = Color.FromHex("#ffbb93");
        public static Color SecondaryTextColor { get; set; } = Color.FromHex("#757575");
    }
}
