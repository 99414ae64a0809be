/*
 * One drawn stroke on a book page, stored in LiteDB under a composite key built from its page,
 * order, modes and question.
 */
using System;
using LiteDB;
using SkiaSharp;
using Xamarin.Forms;

namespace CalreRel.Core.Models.SmartBook
{
    public class DbStrokes
    {
        /// <summary>
        /// For example PageId 3, PathOrder 0, test mode on, note mode off and no QuestionId give
        /// "3_0_True_False_", since a null formats as empty.
        /// </summary>
        [BsonId]
        public string Id => String.Format("{0}_{1}_{2}_{3}_{4}", this.PageId, this.PathOrder, this.IsTestMode, this.IsNoteMode, this.QuestionId);

        public int PathOrder { get; set; }

        public int PageId { get; set; }

        public bool IsTestMode { get; set; }

        public bool IsNoteMode { get; set; }

        public int? QuestionId { get; set; }

        public string Path { get; set; }

        public string Color { get; set; }

        public float StrokeWidth { get; set; }

        public SKBlendMode BlendMode { get; set; }
    }
}
