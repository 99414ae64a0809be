using System.Collections.Generic;
using CalreRel.Core.Models.Options;
using Xamarin.Forms;

namespace CalreRel.Core.Models.OnlineExam
{
    /// <summary>
    /// IsSolved, IsTrue and UserAnswer all read through OptionGroup, so they throw until it is
    /// assigned.
    /// </summary>
    public class ExamQuestion
    {
        /// <summary>
        /// Soru Id'si
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Deneme Id'si
        /// </summary>
        public int TestId { get; set; }
        /// <summary>
        /// Bölüm Id'si
        /// </summary>
        public int SectionId { get; set; }
        /// <summary>
        /// Bölüm adı
        /// </summary>
        public string SectionName { get; set; }
        /// <summary>
        /// Bölümdeki Ders Id'si
        /// </summary>
        public int SectionLessonId { get; set; }
        /// <summary>
        /// Bölümdeki Ders adı
        /// </summary>
        public string SectionLessonName { get; set; }
        /// <summary>
        /// Sorunun denemedeki numarası
        /// </summary>
        public int QuestionNumber { get; set; }
        /// <summary>
        /// Sorunun bölümdeki numarası
        /// </summary>
        public int SectionQuestionNumber { get; set; }
        /// <summary>
        /// Deneme adı
        /// </summary>
        public string TestName { get; set; }
        /// <summary>
        /// Doğru cevap
        /// </summary>
        public string CorrectAnswer { get; set; }
        /// <summary>
        /// Şıkların sayısı
        /// </summary>
        public int OptionCount { get; set; }

        /// <summary>
        /// Sonraki soru Id'si
        /// </summary>
        public int? NextQuestionId { get; set; }

        /// <summary>
        /// Önceki soru Id'si
        /// </summary>
        public int? PrevQuestionId { get; set; }
        /// <summary>
        /// Soru resim urL'si
        /// </summary>
        public string QuestionImage { get; set; }

        /// <summary>
        /// Soru çözüldü mü?
        /// </summary>
        public bool IsSolved => !string.IsNullOrEmpty(UserAnswer);

        /// <summary>
        /// Cevap doğru mu?
        /// </summary>
        public bool IsTrue => this.IsSolved && this.CorrectAnswer == this.UserAnswer;

        /// <summary>
        /// Secilen cevap
        /// </summary>
        public Option SelectedOption => this.OptionGroup.SelectedOption;
      
        /// <summary>
        /// Cevap
        /// </summary>
        public string UserAnswer => SelectedOption?.OptionText;

        public OptionGroup OptionGroup { get; set; }

        /// <summary>
        /// This is a separate list of option texts and is not linked to OptionGroup.
        /// </summary>
        public List<string> Options { get; set; }

        public string QuestionImageUrl { get; set; }
        /// <summary>
        /// The relative image path is appended after the host plus a slash.
        /// </summary>
        public string QuestionImageUrlApp => "https://content.example/" + this.QuestionImageUrl;

        public string RootQuestionImageUrl { get; set; }
        public string RootQuestionImageUrlApp => "https://content.example/" + this.RootQuestionImageUrl;

        public bool HasRoot { get; set; }

        public bool HasImage { get; set; }

        public ImageSource RowImage { get; set; }

        /// <summary>
        /// Image visibility is decided by whether RowImage is null, not by the URL fields.
        /// </summary>
        public bool HasRowImage => this.RowImage != null;
    }
}
