/*
 * Holds the criteria for filtering assignments (title text, optional start and end dates, and an
 * optional lesson id) as bindable properties that raise change notifications through the base view
 * model. Each setter returns early when the value is unchanged, so repeating an assignment fires
 * nothing. The date setters also notify their text forms, which format the date as day.month.year.
 */
using CalreRel.Core.ViewModels;
using System;

namespace CalreRel.Core.Models.Books
{
    public class AssignmentFilter : BaseViewModel
    {
        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                // Static String.Equals treats two nulls as equal, so clearing an already empty
                // title raises no notification.
                if (String.Equals(_title, value))
                    return;

                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }
        /// <summary>
        /// Дата начала и дата окончания.
        /// </summary>
        private DateTime? _startDate;
        public DateTime? StartDate
        {
            get { return _startDate; }
            set
            {
                if (Equals(_startDate, value))
                    return;

                _startDate = value;
                // The text form is announced with the date because its getter is recomputed from
                // StartDate on every read.
                RaisePropertyChanged(() => StartDateStr);
                RaisePropertyChanged(() => StartDate);
            }
        }
        private string _startDateStr;
        public string StartDateStr
        {
            get
            {
                // Yields null rather than an empty string when no date is set; the day and month
                // have two digits and the year four.
                return StartDate.HasValue ? StartDate.Value.ToString("dd.MM.yyyy") : null;
            }
            set
            {
                if (String.Equals(_startDateStr, value))
                    return;

                SetProperty(ref _startDateStr, value, nameof(StartDateStr));
            }
        }
        private DateTime? _endDate;
        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                if (Equals(_endDate, value))
                    return;

                _endDate = value;
                // EndDateStr is also read from EndDate, so it is announced whenever EndDate
                // changes.
                RaisePropertyChanged(() => EndDateStr);
                RaisePropertyChanged(() => EndDate);
            }
        }
        private string _endDateStr;
        public string EndDateStr
        {
            get
            {
                return EndDate.HasValue ? EndDate.Value.ToString("dd.MM.yyyy") : null;
            }
            set
            {
                if (String.Equals(_endDateStr, value))
                    return;

                SetProperty(ref _endDateStr, value, nameof(EndDateStr));
            }
        }

        /// <summary>
        /// Код пары (квант)
        /// </summary>
        private int? _lessonId;
        public int? LessonId
        {
            get { return _lessonId; }
            set
            {
                // Static Equals compares the boxed values, so null against null or two equal
                // numbers count as unchanged.
                if (Equals(_lessonId, value))
                    return;

                _lessonId = value;
                RaisePropertyChanged(() => LessonId);
            }
        }
    }
}
