/*
 * Fetches video lessons, a lesson's contents and single videos from the web API with a token
 * attached. Each method follows the same pattern: it throws when offline, requests JSON, and on
 * any exception asks ConnectionProblem whether to try again by calling itself. Lesson lists and
 * lesson contents go through Upsert on _db, which lets GetAll fall back to stored lessons. When
 * nothing can be returned, a toast is shown and null comes back.
 */
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.VideoLessons;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalreRel.Core.Services.Implementations
{
    public class VideoLessonService : BaseService, IVideLessonService
    {
        /// <summary>
        /// Each endpoint is a path segment added to this URI; for example, GetAll requests
        /// .../videolessons/videolesson/GetAll.
        /// </summary>
        private static readonly string _baseUri = $"{Constants.BaseUrl}/videolessons/videolesson";
        private readonly LiteDbService<VideoLessonModel> _db;

        public VideoLessonService()
        {
            _db = new LiteDbService<VideoLessonModel>();
        }

        public async Task<List<VideoLessonModel>> GetAll()
        {
            try
            {
                // Throwing here sends the offline case into the catch block, so it gets the same
                // retry check and fallback as a failed request.
                if (!IsOnline) throw new Exception("İnternet bağlantısı yok");
                var result = await _baseUri.AppendPathSegment("GetAll").SetToken().GetJsonAsync<List<VideoLessonModel>>();
                // The value Upsert returns is handed back, not the raw response.
                return _db.Upsert(result);
            }
            catch (Exception e)
            {
                if (await ConnectionProblem(e)) return await GetAll();
                // The stored lessons are read only when no retry happens; if the store is empty,
                // the toast is shown and the method returns null.
                var value = _db.All().ToList();
                if (value.Any()) return value;
                UserDialogs.Instance.Toast(DefaultInternetRequiredMessage);
                return null;
            }
        }

        public async Task<VideoLessonModel> GetVideoLessonContents(int videoLessonId)
        {
            try
            {
                if (!IsOnline) throw new Exception("İnternet bağlantısı yok");
                // The id is sent as a query parameter named videoLessonId.
                var result = await _baseUri.AppendPathSegment("GetVideoLessonContents").SetToken().SetQueryParams(new { videoLessonId }).GetJsonAsync<VideoLessonModel>();
                return _db.Upsert(result);
            }
            catch (Exception e)
            {
                // Unlike GetAll, there is no fallback to _db here.
                if (await ConnectionProblem(e)) return await GetVideoLessonContents(videoLessonId);
                UserDialogs.Instance.Toast(DefaultInternetRequiredMessage);
                return null;
            }
        }

        public async Task<VideoLessonItemModel> GetVideo(int videoId)
        {
            try
            {
                if (!IsOnline) throw new Exception("İnternet bağlantısı yok");
                // This result is not written to _db, so a video is only available online.
                return await _baseUri.AppendPathSegment("GetVideo").SetToken().SetQueryParams(new { videoId }).GetJsonAsync<VideoLessonItemModel>();
            }
            catch (Exception e)
            {
                if (await ConnectionProblem(e)) return await GetVideo(videoId);
                UserDialogs.Instance.Toast(DefaultInternetRequiredMessage);
                return null;
            }
        }
    }
}
