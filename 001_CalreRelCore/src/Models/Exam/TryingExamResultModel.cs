using Microcharts;

namespace CalreRel.Core.Models.Exam
{
    /// <summary>One lesson's result chart (right, wrong, empty, net) on the result pages.</summary>
    public class TryingExamResultModel
    {
        public string Name { get; set; }
        public Chart Chart { get; set; }
    }
}
