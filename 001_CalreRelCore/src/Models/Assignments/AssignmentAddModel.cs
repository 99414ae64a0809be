using System;
using System.Collections.Generic;

namespace CalreRel.Core.Models.Assignments
{
    /// <summary>Body of the "add assignment" call: the tests given to the chosen classes.</summary>
    public class AssignmentAddModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<int> SelectedClassRoomIds { get; set; } = new List<int>();
        public List<int> SelectedTestIds { get; set; } = new List<int>();
    }
}
