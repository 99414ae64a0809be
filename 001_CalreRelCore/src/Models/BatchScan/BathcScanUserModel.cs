using System;

namespace CalreRel.Core.Models.BatchScan
{
    /// <summary>
    /// A student listed for batch scanning; ExamResultId is set once a sheet of the exam has been
    /// saved for the student.
    /// </summary>
    public class BathcScanUserModel
    {
        public int UserId { get; set; }
        public string Name { get; set; }
        public string StudentNumber { get; set; }
        public int? ExamResultId { get; set; }
        public DateTime? ResultDate { get; set; }

        public bool IsCompleted => ExamResultId.HasValue;
    }
}
