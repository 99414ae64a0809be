using System.Collections.Generic;

namespace CalreRel.Core.Models.ExamReport
{
    /// <summary>
    /// One line chart of a report: Names[i] labels the point Values[i]. EntityId is the lesson (or
    /// score type) the chart is about, Header its name.
    /// </summary>
    public class LineChartModel
    {
        public int EntityId { get; set; }
        public string Header { get; set; }
        public List<string> Names { get; set; } = new List<string>();
        public List<double> Values { get; set; } = new List<double>();
    }
}
