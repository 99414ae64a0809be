using System.Collections.Generic;

namespace CalreRel.Core.Models.Common
{
    /// <summary>A main class group (e.g. a grade) and the ids of the class groups it holds.</summary>
    public class ClassGroupModel
    {
        public string Name { get; set; }
        public List<int> ClassIds { get; set; } = new List<int>();

        public override string ToString() => Name;
    }
}
