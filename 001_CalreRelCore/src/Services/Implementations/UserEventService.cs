/*
 * Wraps the remote UserCalendar API for a user's calendar events and keeps a local LiteDB cache to
 * fall back on for reads. Each method first checks IsOnline and throws when offline, so being
 * offline and a failed request both end in the same catch block. There, if ConnectionProblem
 * returns true, the method calls itself again with the same arguments. Otherwise, the read methods
 * answer from the cache and the write methods return null. Only the two read methods write to the
 * cache, by upserting what the API returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CalreRel.Core.Helpers;
using CalreRel.Core.Models.Events;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Services.Implementations
{
    public class UserEventService : BaseService, IUserEventService
    {
        /// <summary>
        /// Filled only by successful reads; changes sent through SaveEventToApi, UpdateUserEvent or
        /// DeleteEvent are not written here.
        /// </summary>
        private LiteDbService<UserEvent> _userEventDb;


        readonly string _userEventsApiUri;

        public UserEventService()
        {
            // Each endpoint is a path segment appended to this base, e.g. "/UserCalendar/"
            // followed by "GetEventsOfSpecialDate".
            _userEventsApiUri = Constants.BaseUrl + "/UserCalendar/";
            _userEventDb = new LiteDbService<UserEvent>();
        }
        //Tarih aralığına göre olayları getirir
        public async Task<MvxObservableCollection<UserEvent>> GetEventsOfSpecialDate(DateTime startDate, DateTime endDate)
        {
            try
            {
                if (!IsOnline)
                    throw new Exception("İnternet bağlantısı yok");
                // "O" is the round-trip ISO 8601 format, so the dates are sent as unambiguous
                // query values.
                List<UserEvent> response = await _userEventsApiUri.AppendPathSegment("GetEventsOfSpecialDate")
                    .SetToken().SetQueryParams(new
                    {
                        startDate = startDate.ToString("O"),
                        endDate = endDate.ToString("O")
                    }).GetJsonAsync<List<UserEvent>>();
                // The API result is upserted into the cache, and the returned collection is built
                // from what Upsert gives back.
                return new MvxObservableCollection<UserEvent>(_userEventDb.Upsert(response));
            }
            catch (Exception ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetEventsOfSpecialDate(startDate, endDate);
                }
                // The offline result keeps only cached events that lie wholly inside the range.
                // For a range of 09:00–11:00, an event from 10:00 to 12:00 is left out because its
                // EndDate is after 11:00.
                return new MvxObservableCollection<UserEvent>(_userEventDb.All().Where(c => c.StartDate >= startDate && c.EndDate <= endDate));
            }
        }

        //Olayları kaydeder
        public async Task<string> SaveEventToApi(UserEvent userEvent)
        {
            try
            {
                if (!IsOnline)
                    throw new Exception("İnternet bağlantısı yok");

                string response = await _userEventsApiUri.AppendPathSegment("SaveEvent")
                    .SetToken().PostJsonAsync(userEvent).ReceiveString();
                return response;
            }
            catch (Exception ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await SaveEventToApi(userEvent);
                }
                // Null tells the caller that the save did not go through and was not retried.
                return null;
            }
        }

        //Son etkinlikleri getirir
        public async Task<MvxObservableCollection<UserEvent>> GetUserLastEvents()
        {
            try
            {
                if (!IsOnline)
                    throw new Exception("İnternet bağlantısı yok");
                List<UserEvent> response = await _userEventsApiUri.AppendPathSegment("GetUserLastEvents")
                    .SetToken().GetJsonAsync<List<UserEvent>>();
                return new MvxObservableCollection<UserEvent>(_userEventDb.Upsert(response));
            }
            catch (Exception ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await GetUserLastEvents();
                }
                // The offline result is the five cached events with the latest StartDate, newest
                // first.
                return new MvxObservableCollection<UserEvent>(_userEventDb.All().OrderByDescending(c => c.StartDate).Take(5));
            }
        }

        //Olayı günceller
        public async Task<string> UpdateUserEvent(UserEvent userEvent)
        {
            try
            {
                if (!IsOnline)
                    throw new Exception("İnternet bağlantısı yok");

                string response = await _userEventsApiUri.AppendPathSegment("UpdateUserEvent")
                    .SetToken().PostJsonAsync(userEvent).ReceiveString();
                return response;
            }
            catch (Exception ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await UpdateUserEvent(userEvent);
                }
                // As in SaveEventToApi, null means the update failed without a retry.
                return null;
            }
        }

        //Olayı siler
        public async Task<HttpResponseMessage> DeleteEvent(int eventId)
        {
            try
            {
                if (!IsOnline)
                    throw new Exception("İnternet bağlantısı yok");

                // The id travels as a query parameter and the POST has no body. The raw response
                // message is returned so the caller can inspect the status.
                var response = await _userEventsApiUri.AppendPathSegment("DeleteUserEvent")
                    .SetToken().SetQueryParam("eventId", eventId).PostAsync(null);
                return response.ResponseMessage;
            }
            catch (Exception ex)
            {
                if (await ConnectionProblem(ex))
                {
                    return await DeleteEvent(eventId);
                }
                return null;
            }
        }


    }
}
