/*
 * Handles the current user's calendar events over the UserCalendar endpoints: querying a date
 * range, listing recent events, and creating, updating and deleting events, each as one
 * IRestClient request. Every URL is the _userEventsApiUri prefix plus an action name, so the
 * prefix's trailing slash is required.
 */
using CalreRel.Core.AppContext;
using CalreRel.Core.Extensions;
using CalreRel.Core.Models.Events;
using MvvmCross.ViewModels;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using CalreRel.Core.Rest.Interfaces;

namespace CalreRel.Core.Services
{
    public class UserEventService : IUserEventService
    {
        private readonly IRestClient _restClient;
        private readonly IWorkContext _workContext;
        private readonly string _userEventsApiUri = $"{Constants.BaseUrl}/UserCalendar/";

        public UserEventService(IRestClient restClient, IWorkContext workContext)
        {
            _restClient = restClient;
            _workContext = workContext;
        }

        public Task<MvxObservableCollection<UserEvent>> GetEventsOfSpecialDate(DateTime startDate, DateTime endDate)
        {
            // ToString("O") writes both dates in round-trip ISO 8601 form, with fractional seconds
            // and, for Utc or Local kinds, the Z or offset, so the text does not depend on culture
            // settings.
            return _restClient.MakeApiCall<MvxObservableCollection<UserEvent>>($"{_userEventsApiUri}GetEventsOfSpecialDate",
                HttpMethod.Get, new
                {
                    startDate = startDate.ToString("O"),
                    endDate = endDate.ToString("O")
                }, true, false, "Yükleniyor");
        }

        public async Task<string> SaveEventToApi(UserEvent userEvent)
        {
            // The whole UserEvent is posted as the body, and the server's reply is returned as a
            // string. Exceptions from the call propagate through the await.
            var res =  await _restClient.MakeApiCall<string>($"{_userEventsApiUri}SaveEvent",
                HttpMethod.Post, userEvent, false, false, "Yükleniyor");
            return res;
        }

        public Task<MvxObservableCollection<UserEvent>> GetUserLastEvents()
        {
            return _restClient.MakeApiCall<MvxObservableCollection<UserEvent>>($"{_userEventsApiUri}GetUserLastEvents",
                HttpMethod.Get, null, false, true, "Yükleniyor");
        }


        public async Task<string> UpdateUserEvent(UserEvent userEvent)
        {
            // Posts the whole event in the same way as SaveEventToApi; only the action name
            // differs.
            var res = await _restClient.MakeApiCall<string>($"{_userEventsApiUri}UpdateUserEvent",
                HttpMethod.Post, userEvent, false, false, "Yükleniyor");
            return res;
        }

        public async Task<HttpResponseMessage> DeleteEvent(int eventId)
        {
            // new { eventId } names the property after the variable, so the request carries
            // eventId. Deletion is sent as a POST, not as an HTTP DELETE.
            return await _restClient.MakeApiCall<HttpResponseMessage>($"{_userEventsApiUri}DeleteUserEvent",
                HttpMethod.Post, new { eventId }, true, true, "Yükleniyor");
        }
        
    }
}
