/*
 * Collects status entries and derives an overall outcome from them: any error outranks any
 * warning, which outranks success, and an empty list counts as success. Description joins the
 * texts of just the entries at that winning level. The Add methods return the same instance so
 * calls can be chained.
 */
using System.Collections.Generic;
using System.Linq;

namespace CalreRel.Core.Services
{
    public class ResultStatus
    {
        public List<ResultStatusList> Results = new List<ResultStatusList>();

        public ResultStatus()
        {
        }

        public EnumResultStatus Status
        {
            get
            {
                // A freshly created ResultStatus is therefore successful before anything is added.
                if (!Results.Any())
                {
                    return EnumResultStatus.Success;
                }

                // Example: entries Success, Warning, Error give Error; Success and Warning give
                // Warning.
                if (Results.Any(c => c.Status == EnumResultStatus.Error))
                {
                    return EnumResultStatus.Error;
                }

                if (Results.Any(c => c.Status == EnumResultStatus.Warning))
                {
                    return EnumResultStatus.Warning;
                }

                return EnumResultStatus.Success;
            }
        }

        public string Description
        {
            get
            {
                // With no entries the join runs over an empty sequence and yields an empty string.
                if (!Results.Any())
                {
                    return string.Join(", ", Results.Select(c => c.Description));
                }

                // Example: Error "a", Warning "b", Error "c" give "a, c"; the warning text is
                // dropped.
                if (Results.Any(c => c.Status == EnumResultStatus.Error))
                {
                    return string.Join(", ", Results.Where(c => c.Status == EnumResultStatus.Error).Select(c => c.Description));
                }

                if (Results.Any(c => c.Status == EnumResultStatus.Warning))
                {
                    return string.Join(", ", Results.Where(c => c.Status == EnumResultStatus.Warning).Select(c => c.Description));
                }

                // Reached when there is no error or warning. A null description, as from
                // ReturnSuccess without arguments, joins as an empty part.
                return string.Join(", ", Results.Where(c => c.Status == EnumResultStatus.Success).Select(c => c.Description));
            }
        }

        public string RedirectUrl
        {
            get
            {
                if (!Results.Any())
                {
                    return "";
                }

                // Takes the first entry's URL whatever its status, so the result is null when that
                // entry has none, even if a later entry has a URL.
                return Results.Select(c => c.RedirectUrl).FirstOrDefault();
            }
        }

        public object ExtraData { get; set; }

        /// <summary>
        /// Warnings still count as success; only an error makes this false.
        /// </summary>
        public bool IsSuccess => Status == EnumResultStatus.Success || Status == EnumResultStatus.Warning;

        private List<ResultStatusList> AddResult(EnumResultStatus status, string description, string redirectUrl = null, object extraData = null)
        {
            // The entry's own ExtraData is left unset; extra data is kept only on the aggregate.
            Results.Add(new ResultStatusList
            {
                Status = status,
                Description = description,
                RedirectUrl = redirectUrl
            });

            // A null extraData leaves any earlier value in place, so the last non-null value
            // passed in wins.
            if (extraData != null)
            {
                ExtraData = extraData;
            }

            return Results;
        }

        public ResultStatus AddError(string description, string redirectUrl = null)
        {
            AddResult(EnumResultStatus.Error, description, redirectUrl);
            return this;
        }

        public ResultStatus AddSuccess(string description, string redirectUrl = null, object extraData = null)
        {
            AddResult(EnumResultStatus.Success, description, redirectUrl, extraData);
            return this;
        }

        public ResultStatus AddWarning(string description, string redirectUrl = null)
        {
            AddResult(EnumResultStatus.Warning, description, redirectUrl);
            return this;
        }

        /// <summary>
        /// Like AddSuccess, but the description may be omitted and no extra data is accepted.
        /// </summary>
        public ResultStatus ReturnSuccess(string description = null, string redirectUrl = null)
        {
            AddResult(EnumResultStatus.Success, description, redirectUrl);
            return this;
        }

        public void Clear()
        {
            // After clearing, Status reads Success again, while ExtraData keeps its last value.
            Results.Clear();
        }
    }

    /// <summary>
    /// One recorded outcome; ResultStatus never fills its ExtraData property.
    /// </summary>
    public class ResultStatusList
    {
        public EnumResultStatus Status { get; set; }
        public string Description { get; set; }
        public string RedirectUrl { get; set; }
        public object ExtraData { get; set; }
    }
}
