using System.Collections.Generic;
using CalreRel.Core.Models.Options;
using LiteDB;

namespace CalreRel.Core.Models.SmartBook
{
    public class SmartBookQuestion
    {
        /// <summary>
        /// The constructor sets OptionCount, but OptionsCount is a separate property and stays 0
        /// unless it is assigned.
        /// </summary>
        public SmartBookQuestion(int optionCount = 5, bool showCorrectAnswer = false, string correctAnswer = null)
        {
            this.OptionCount = optionCount;
            this.OptionGroup = new OptionGroup(optionCount, showCorrectAnswer, correctAnswer);
            this.CorrectAnswer = correctAnswer;
        }
        /// <summary>
        /// Id
        /// </summary>
        [BsonId]
        public int Id { get; set; }
        /// <summary>
        /// Kitap Id
        /// </summary>
        public int BookId { get; set; }

        /// <summary>
        /// Sorunun bu kitaptaki numarasy
        /// </summary>
        public int QuestionNumber { get; set; }

        /// <summary>
        /// Soruyu icerin resim url'i
        /// </summary>
        public string QuestionAttachmentUrl { get; set; }

        /// <summary>
        /// Soruyu iceren sayyanin resminin url'i
        /// </summary>
        public string PageAttachmentUrl { get; set; }

        /// <summary>
        /// Soruyu bulundugu kitap sayfasi
        /// </summary>
        public int PageNumber { get; set; }

        /// <summary>
        /// Test Id
        /// </summary>
        public string TestId { get; set; }

        /// <summary>
        /// Soru dogru cevabi
        /// </summary>
        public string CorrectAnswer { get; set; }

        /// <summary>
        /// Ogrencinin verdigi onaylanmis cevap
        /// </summary>
        public string StudentAnswer { get; set; }

        /// <summary>
        /// Ogrencinin verdigi onaylanmamis gecici cevabi
        /// </summary>
        public string StudentTempAnswer { get; set; }

        /// <summary>
        /// XCoordinate
        /// </summary>
        public double XCoordinate { get; set; }

        /// <summary>
        /// YCoordinate
        /// </summary>
        public double YCoordinate { get; set; }

        /// <summary>
        /// Width
        /// </summary>
        public double Width { get; set; }
       
        /// <summary>
        /// Height
        /// </summary>
        public double Height { get; set; }
        
        /// <summary>
        /// SayfaGenisligi
        /// </summary>
        public double OriginalImageWidth { get; set; }

        /// <summary>
        /// SayfaYuksekligi
        /// </summary>
        public double OriginalImageHeight { get; set; }

        /// <summary>
        /// Question Json
        /// </summary>
        public string QuestionJson { get; set; }

        /// <summary>
        /// Cozumu var mi?
        /// </summary>
        public bool HasSolution => this.SolutionBytes != null;
        

        /// <summary>
        /// Cozum resmi
        /// </summary>
        public byte[] SolutionBytes { get; set; }

        /// <summary>
        /// Secenek adet
        /// </summary>
        public int OptionsCount { get; set; }

        /// <summary>
        /// Soru tipi
        /// </summary>
        public string QuestionType { get; set; }
       
        /// <summary>
        /// Soruyu baska dosyadaki cozumle birlestir
        /// </summary>
        public bool IsSolutionUnitedQuestion { get; set; }
        
        /// <summary>
        /// SayfaYuksekligi
        /// </summary>
        public double PageHeight { get; set; }

        /// <summary>
        /// SayfaGenisligi
        /// </summary>
        public double PageWidth { get; set; }

        /// <summary>
        /// Sik sayisi
        /// </summary>
        public int OptionCount { get; set; }

        /// <summary>
        /// Sorunun durumu
        /// </summary>
        public bool IsSolved => !string.IsNullOrEmpty(UserAnswer);

        /// <summary>
        /// Cevap dogru mu?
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

        /// <summary>
        /// OptionGroup is required for SelectedOption, UserAnswer, IsSolved and IsTrue, and they
        /// throw while it is null. The constructor and CreateOptions both assign it.
        /// </summary>
        public OptionGroup OptionGroup { get; set; }


        public List<string> Options { get; set; }

       
        public string QuestionImageUrl { get; set; }
        public string QuestionImageUrlApp => "https://content.example/" + this.QuestionImageUrl;

        public string RootQuestionImageUrl { get; set; }
        public string RootQuestionImageUrlApp => "https://content.example/" + this.RootQuestionImageUrl;

        public bool HasRoot { get; set; }

        public bool HasImage { get; set; }
    }

    /// <summary>
    /// CreateOptions replaces the whole group, which discards any current selection. Its default
    /// shows the correct answer, while the constructor default does not.
    /// </summary>
    public static class SmartBookQuestionExtensions
    {
        /// <summary>
        /// OptionCount is not updated here, so it can differ from the number of options actually
        /// created.
        /// </summary>
        public static void CreateOptions(this SmartBookQuestion q, int optionCount = 5, bool showAnwer = true, string cAnswer = null)
        {
            q.OptionGroup = new OptionGroup(optionCount, showAnwer, cAnswer);
        }
    }
}
