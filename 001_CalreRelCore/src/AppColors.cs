/*
 * Holds the app's shared color palette, filling every color member from hex strings in one static
 * constructor so pages and converters read fixed values.
 */
using Xamarin.Forms;

namespace CalreRel.Core
{
    public static partial class AppColors
    {
        /// <summary>
        /// Runs once, before the first access to any AppColors member.
        /// </summary>
        static AppColors()
        {
            PrimaryColor = Color.FromHex("#00bdd6");
            PrimaryDarkColor = Color.FromHex("#008ca5");
            AccentColor = Color.FromHex("#323031");
            ExamOddColor = Color.FromHex("#ffffff");
            ExamEvenColor = Color.FromHex("#ff8a50");
            ExamNullEvenColor = Color.FromHex("#78909c");
            ExamNullOddColor = Color.FromHex("#a7c0cd");
            TrueQuestionColor = Color.FromHex("#00e676");
            WrongQuestionColor = Color.FromHex("#dd2c00");
            NullQuestionColor = Color.FromHex("#78909c");
            NetQuestionColor = Color.FromHex("#448aff");
            ResultBgColor = Color.FromHex("#eceff1");
        }
        
    }
}
