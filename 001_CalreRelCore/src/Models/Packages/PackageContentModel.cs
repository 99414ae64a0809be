/*
 * Describes packaged content items and a container that groups them into books, online exams and
 * video lessons, both storable in LiteDB by their integer Id.
 */
using System;
using System.Collections.Generic;
using CalreRel.Core.Enums;
using LiteDB;

namespace CalreRel.Core.Models.Packages
{
    public class PackageContentModel
    {
        public string Title { get; set; }

        public Guid Guid { get; set; }

        /// <summary>
        /// LiteDB uses this Id as the document key.
        /// </summary>
        [BsonId]
        public int Id { get; set; }

        public bool IsActive { get; set; }

        public string CoverImageUrl { get; set; }

        public string PublicCoverImageUrl { get; set; }

        /// <summary>
        /// No slash is inserted between host and path here, so PublicCoverImageUrl has to begin
        /// with one to form a valid address.
        /// </summary>
        public string Cover => "https://content.example" + this.PublicCoverImageUrl;

        public BookType BookType { get; set; }

        public ProductPackagesEntityType EntityType { get; set; } 

        public string ClassName { get; set; }

        public string LessonName { get; set; }

    }

    public class PackagesApiModel
    {
        /// <summary>
        /// All three lists start empty rather than null, so callers can add items or iterate
        /// without null checks.
        /// </summary>
        public PackagesApiModel()
        {
            Books=new List<PackageContentModel>();
            OnlineExams = new List<PackageContentModel>();
            VideoLessons=new List<PackageContentModel>();
        }

        [BsonId]
        public int Id { get; set; }

        public List<PackageContentModel> Books { get; set; }

        public List<PackageContentModel> OnlineExams { get; set; }

        public List<PackageContentModel> VideoLessons { get; set; }
    }

}
