using System;
using System.Collections.Generic;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Test;

namespace CalreRel.Core.Models.MobilOptik
{
    /// <summary>
    /// An optical form found by its QR code: the sheet layout (Template, AnswerBlocks) and what it
    /// belongs to (EntityType with TestModel, or the exam's ExamGuid/EnumBookLetType). The OMR
    /// reader marks the answers into TestModel or TryingExamModel.
    /// </summary>
    public class OpticalFormModel
    {
        public QrCodeType EntityType { get; set; }
        public Guid ExamGuid { get; set; }
        public int? EnumBookLetType { get; set; }
        public FormTemplate Template { get; set; }
        public List<AnswerBlock> AnswerBlocks { get; set; } = new List<AnswerBlock>();
        public TestModel TestModel { get; set; }
        public OnlineExamModel TryingExamModel { get; set; }
        public OmrResult OmrResult { get; set; }

        /// <summary>The sheet's size between its corner marks, in template units.</summary>
        public class FormTemplate
        {
            public int SheetBoundsWidth { get; set; }
            public int SheetBoundsHeight { get; set; }
        }
    }
}
