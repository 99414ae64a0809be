/*
 * Models a video course as a three-level tree: a lesson holds content sections, and each section
 * holds video items. The two upper levels mark Id with LiteDB's BsonId and start their child lists
 * empty in the constructor. Each item works out its player source and its video kind from the
 * stored URL and attachment id.
 */
using System.Collections.Generic;

namespace CalreRel.Core.Models.VideoLessons
{
    public class VideoLessonContentModel
    {
        public VideoLessonContentModel()
        {
            VideoLessonItemModels = new List<VideoLessonItemModel>();
        }

        /// <summary>
        /// Marks Id as the LiteDB document key for stored content sections.
        /// </summary>
        [LiteDB.BsonId]
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsActive { get; set; }
        public List<VideoLessonItemModel> VideoLessonItemModels { get; set; }
    }

    public class VideoLessonItemModel
    {
        public int Id { get; set; }
        public int VideoId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string VideoUrl { get; set; }
        /// <summary>
        /// Builds a new source object from the current VideoUrl on every read.
        /// </summary>
        public VideoLibrary.UriVideoSource VideoUri => new VideoLibrary.UriVideoSource() { Uri = VideoUrl};
        public int? AttachmentId { get; set; }
        public int DisplayOrder { get; set; }
        public long Duration { get; set; }

        /// <summary>
        /// canlı yayın olduğunda true gelecek
        /// </summary>
        public bool IsLive { get; set; }

        public bool IsActive { get; set; }
        public bool IsApproved { get; set; }
        public Enums.VideoTypes VideoTypes
        {
            get
            {
                // An attachment id other than null or zero takes priority over any URL.
                if (AttachmentId != null && AttachmentId != 0)
                    return Enums.VideoTypes.File;

                if (string.IsNullOrEmpty(VideoUrl))
                    return Enums.VideoTypes.Urls;

                // The substring checks are case-sensitive, and youtube is tested before vimeo. For
                // example, attachment 0 with a URL containing vimeo gives Vimeo, while a URL that
                // only contains "YouTube" gives Urls.
                return VideoUrl.Contains("youtube") ? Enums.VideoTypes.Youtube : VideoUrl.Contains("vimeo") ? Enums.VideoTypes.Vimeo : Enums.VideoTypes.Urls;
            }
        }
        public bool IsHaveDocument { get; set; }
        public string AuthorName { get; set; }
        public string Code { get; set; }
        public int ViewingLimit { get; set; }
        public int UserViewsCount { get; set; }
        public Services.ResultStatus IsCanWatch { get; set; }
        public int? NextVideoId { get; set; }
        public int? PreviousVideoId { get; set; }
    }

    public class VideoLessonModel
    {
        /// <summary>
        /// Marks Id as the LiteDB document key for the top-level lesson.
        /// </summary>
        [LiteDB.BsonId]
        public int Id { get; set; }

        public VideoLessonModel()
        {
            VideoLessonContentModels = new List<VideoLessonContentModel>();
        }

        public string Title { get; set; }
        public string CoverImageUrl { get; set; }
        public string PublicCoverImageUrl { get; set; }
        public string Description { get; set; }
        public double Rating { get; set; }
        public double RatingCount { get; set; }
        public List<VideoLessonContentModel> VideoLessonContentModels { get; set; }
    }
}
