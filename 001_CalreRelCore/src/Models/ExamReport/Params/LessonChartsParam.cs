/*
 * Pairs an exam category id with line charts; LineCharts starts as null.
 */
using System.Collections.Generic;

namespace CalreRel.Core.Models.ExamReport.Params
{
    public class LessonChartsParam
    {
        public int ExamCategoryId { get; set; }
        public List<LineChartModel> LineCharts { get; set; }
    }
}
