/*
 * Collects individual status entries and derives one overall outcome from them, with error
 * outranking warning and warning outranking success. Callers chain AddError, AddWarning,
 * AddSuccess or ReturnSuccess on the same instance. They then read Status, Description,
 * RedirectUrl or IsSuccess, each of which is recomputed from Results on every read.
 */
using System.Collections.Generic;
using System.Linq;

namespace CalreRel.Core.Rest
{
    public class ResultStatus
    {
        public List<ResultStatusList> Results = new List<ResultStatusList>();

        public ResultStatus()
        {
        }

        /// <summary>
        /// With no entries there is no error and no warning, so an empty Results list yields
        /// Success.
        /// </summary>
        public EnumResultStatus Status
        {
            get
            {
                if (Results.Any(c => c.Status == EnumResultStatus.Error))
                    return EnumResultStatus.Error;
                else if (Results.Any(c => c.Status == EnumResultStatus.Warning))
                    return EnumResultStatus.Warning;
                else
                    return EnumResultStatus.Success;
            }
        }

        /// <summary>
        /// Joins only the descriptions of the highest-severity group present. For example, one
        /// error "A" plus warnings "B" and "C" gives "A". An empty list gives an empty string, and
        /// null descriptions join as empty text.
        /// </summary>
        public string Description
        {
            get
            {
                if (Results.Any(c => c.Status == EnumResultStatus.Error))
                    return string.Join(", ", Results.Where(c => c.Status == EnumResultStatus.Error).Select(c => c.Description));
                else if (Results.Any(c => c.Status == EnumResultStatus.Warning))
                    return string.Join(", ", Results.Where(c => c.Status == EnumResultStatus.Warning).Select(c => c.Description));
                else
                    return string.Join(", ", Results.Where(c => c.Status == EnumResultStatus.Success).Select(c => c.Description));
            }
        }

        /// <summary>
        /// Takes the RedirectUrl of the first entry added, even when that value is null and a later
        /// entry has one; with no entries it returns an empty string.
        /// </summary>
        public string RedirectUrl
        {
            get
            {
                if (Results.Any())
                    return Results.Select(c => c.RedirectUrl).FirstOrDefault();
                return "";
            }
        }

        public object ExtraData { get; set; }

        /// <summary>
        /// Warnings still count as success, so only an error entry makes this false.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                return Status == EnumResultStatus.Success || Status == EnumResultStatus.Warning;
            }
        }

        /// <summary>
        /// The extra data is stored on this ResultStatus, not on the new entry, and only when it is
        /// non-null, so the last non-null value passed wins.
        /// </summary>
        private List<ResultStatusList> AddResult(EnumResultStatus status, string description,  string redirectUrl = null, object extraData = null)
        {
            Results.Add(new ResultStatusList { Status = status, Description = description, RedirectUrl = redirectUrl });

            if (extraData != null)
            {
                ExtraData = extraData;
            }

            return Results;
        }
        /// <summary>
        /// Returns this instance so several additions can be chained before the outcome is read.
        /// </summary>
        public ResultStatus AddError(string description,  string redirectUrl = null)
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
        public ResultStatus ReturnSuccess(string description = null, string redirectUrl = null)
        {
            AddResult(EnumResultStatus.Success, description, redirectUrl);

            return this;
        }

        /// <summary>
        /// Removing the entries makes Status read Success again, but ExtraData keeps its last
        /// value.
        /// </summary>
        public void Clear()
        {
            Results.Clear();
        }
    }
    public class ResultStatusList
    {
        public EnumResultStatus Status { get; set; }
        public string Description { get; set; }
        public string RedirectUrl { get; set; }
        public object ExtraData { get; set; }
    }
}
