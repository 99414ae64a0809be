/*
 * Lists video lessons, loads one lesson with its contents, and fetches a single video item by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalreRel.Core.Models.VideoLessons;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IVideLessonService
    {
        Task<List<VideoLessonModel>> GetAll();
        Task<VideoLessonModel> GetVideoLessonContents(int videoLessonId);
        Task<VideoLessonItemModel> GetVideo(int videoId);
    }
}
