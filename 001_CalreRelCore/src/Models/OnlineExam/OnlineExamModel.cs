using System;
using System.Collections.Generic;
using System.Linq;
using CalreRel.Core.AppContext;
using CalreRel.Core.Enums;
using MvvmCross;
using Xamarin.Forms;

namespace CalreRel.Core.Models.OnlineExam
{
    public partial class OnlineExamModel
    {
        /// <summary>
        /// Sistemdeki Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Guid
        /// </summary>
        public virtual Guid Guid { get; set; }
        /// <summary>
        /// Olusturuldugu tarih
        /// </summary>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Son guncelleme tarihi
        /// </summary>
        public DateTime UpdatedOn { get; set; }

        /// <summary>
        /// Silinme durumu
        /// </summary>
        public virtual bool IsDeleted { get; set; }

        /// <summary>
        /// Deneme Adı
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Ders Id
        /// </summary>
        public int LessonId { get; set; }
        /// <summary>
        /// Ders adı
        /// </summary>
        public string LessonName { get; set; }
        /// <summary>
        /// Sınıfa bağlı
        /// </summary>
        public int ClassId { get; set; }
        /// <summary>
        /// Sınıfın adı
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// Deneme kapak resmi
        /// </summary>
        public string CoverImageUrl { get; set; }
        /// <summary>
        /// Deneme kapak url
        /// </summary>
        public string PublicCoverImageUrl { get; set; }
        /// <summary>
        /// Kapak
        /// </summary>
        public string Cover => "https://content.example/" + this.PublicCoverImageUrl;
        /// <summary>
        /// Sonuç Guid
        /// </summary>
        public Guid? ExamResultGuid { get; set; }
        /// <summary>
        /// Sonuç Id
        /// </summary>
        public int? ExamResultId { get; set; }

        /// <summary>
        /// Kitap tipi
        /// </summary>
        public BookLetType? BookLetType { get; set; }

        /// <summary>
        /// Kitapcık adı
        /// </summary>
        public string BookLetName {
            get
            {
                // An empty string when there is no booklet. Otherwise the enum member name is
                // appended after the label.
                if (!BookLetType.HasValue) return "";
                return "Kitapçık : "+BookLetType.Value;
            }
        }

        /// <summary>
        /// İlgili Deneme Id
        /// </summary>
        public int? RelatedTryingExamId { get; set; }
        /// <summary>
        /// Kategori Id
        /// </summary>
        public int? TryingExamCategoryId { get; set; }
        /// <summary>
        /// Sınav başlangıç tarihi
        /// </summary>
        public virtual DateTime? ExamStartDate { get; set; }
        /// <summary>
        /// Sınav Bitiş Tarihi
        /// </summary>
        public virtual DateTime? ExamEndDate { get; set; }
        /// <summary>
        /// Ortak Sınav mı?
        /// </summary>
        public bool IsCollectiveTryingExam { get; set; }
        /// <summary>
        /// Kategori bölüm Id
        /// </summary>
        public int? TryingExamCategorySectionId { get; set; }
        /// <summary>
        /// Özel tarih var mı?
        /// </summary>
        public bool IsHaveSpecialDate { get; set; }

        /// <summary>
        /// Sinav suresi var mi?
        /// </summary>
        public bool IsTimeLimited { get; set; }

        /// <summary>
        /// Sinav aktif mi?
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Sinavi kullanici bitirdi mi?
        /// </summary>
        public bool CompletedByUser { get; set; }

        /// <summary>
        /// Çözülme durumu
        /// </summary>
        public bool IsSolved
        {
            get
            {
                // This resolves the work context on every read. A result or a user completion
                // counts as solved, except for admins, who never see an exam as solved.
                return (this.ExamResultGuid.HasValue || this.ExamResultId.HasValue || this.CompletedByUser) && !Mvx.IoCProvider.Resolve<IWorkContext>().CurrentUser.IsAdmin;
            }
        }

        /// <summary>
        /// Unlike IsSolved, this ignores CompletedByUser and the admin check.
        /// </summary>
        public bool HasResult => this.ExamResultGuid.HasValue || this.ExamResultId.HasValue;

        /// <summary>
        /// Sinav suresi - ama dakika cinsinden
        /// </summary>
        public int? ExamDuration { get; set; }

        /// <summary>
        /// Sinav suresi - ama zamanlama şeklinde
        /// </summary>
        public TimeSpan? TimeLimit { 
            get {
                // Null means no duration. A duration of 90 gives a TimeSpan of 1 hour 30 minutes.
                if (this.ExamDuration == null) return null;
                return TimeSpan.FromMinutes(this.ExamDuration.Value); 
            }
        }

        public bool IsDownloadable { get; set; }

        /// <summary>
        /// Oluşturulmuş toplam Deneme Sınavı çeşidi
        /// </summary>
        public int? TryingExamCount { get; set; }

        /// <summary>
        /// Deneme Sınavındaki Section Id/Lesson Id /Question Count eşleşmesi
        /// </summary>
        public List<Tuple<int,int,int>> SectionQuestionMap { get; set; }

        /// <summary>
        /// Deneme sinavi baslamadi mi?
        /// </summary>
        public bool NotStarted { get; set; }

        /// <summary>
        /// Deneme sinavi devam ediyor mu?
        /// </summary>
        public bool InProgress { get; set; }

        /// <summary>
        /// Deneme sinavi tamamlandi mi?
        /// </summary>
        public bool Completed { get; set; }

        /// <summary>
        /// Deneme sinavi cozulebilir mi?
        /// </summary>
        public bool CanSolvable { get; set; }

        /// <summary>
        /// Deneme sinavi tarih bilgisi
        /// </summary>
        public string ExamDate { get; set; }

        /// <summary>
        /// Deneme baslamasina kalan zaman
        /// </summary>
        public virtual int RemainToStart { get; set; }

        /// <summary>
        /// Deneme bitmesine kalan zaman
        /// </summary>
        public virtual int RemainToEnd { get; set; }

        /// <summary>
        /// Ilgili sinav durumu
        /// </summary>
        public bool RelatedExamPassed { get; set; }

        /// <summary>
        /// Iliskili deneme var mi?
        /// </summary>
        public bool HasRelatedExam => this.RelatedTryingExamId.HasValue;

        /// <summary>
        /// Basariyla tamamlanmasi zorunlu mu?
        /// </summary>
        public bool IsRelatedExamPassRequired { get; set; }

        /// <summary>
        /// Iliskili sinav detaylari
        /// </summary>
        public OnlineExamModel RelatedExamModel { get; set; }

        /// <summary>
        /// Aktivasyon kodu gerekli mi?
        /// </summary>
        public bool IsActivationCodeRequired { get; set; }

        /// <summary>
        /// Aktivasyon kodu ile aktivsayon yapilmis mi
        /// </summary>
        public bool IsActivatedByCode { get; set; }

        /// <summary>
        /// Sinavin gorunme sirasi
        /// </summary>
        public int DisplayOrder { get; set; }

        public bool HasSolution { get; set; }

        public bool? UseOpticalForm { get; set; }

        public bool SolutionsAccessible { get; set; }

        /// <summary>
        /// This is null when Sections is null, and it throws if any section's Lessons is null. It
        /// builds a new list on every read.
        /// </summary>
        public List<ExamSection> Sections { get; set; }

        public List<SectionLesson> Lessons => this.Sections?.SelectMany(x=>x.Lessons).ToList();
        
        /// <summary>
        /// This is null when there are no sections or the first section has no questions. It throws
        /// if that section's Questions is null.
        /// </summary>
        public ExamQuestion FirstExamQuestion => this.Sections?.FirstOrDefault()?.Questions.FirstOrDefault();

        public string DownloadUrl { get; set; }

        /// <summary>
        /// The relative download path is appended after the host plus a slash; a null path leaves
        /// only the prefix.
        /// </summary>
        public string DownloadUrlApp => Constants.ContentUrl + "/" + DownloadUrl;

        public bool IsMobilOptik { get; set; }

        public bool SectionQuestionCreated { get; set; }
    }
}
