/*
 * Manages user events: delete by id, list within a start-to-end date range, save or update one,
 * and list recent ones. Save and update return strings, while delete returns the raw
 * HttpResponseMessage.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using CalreRel.Core.Models.Events;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Services.Interfaces
{
    public interface IUserEventService
    {
        Task<HttpResponseMessage> DeleteEvent(int eventId);
        Task<MvxObservableCollection<UserEvent>> GetEventsOfSpecialDate(DateTime startDate, DateTime endDate);
        Task<string> SaveEventToApi(UserEvent userEvent);
        Task<MvxObservableCollection<UserEvent>> GetUserLastEvents();
        Task<string> UpdateUserEvent(UserEvent userEvent);
    }
}
