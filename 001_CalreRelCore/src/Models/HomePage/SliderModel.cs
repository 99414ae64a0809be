namespace CalreRel.Core.Models.HomePage
{
    /// <summary>A home page slider picture; tapping it opens LinkUrl.</summary>
    public class SliderModel
    {
        public string ImageUrl { get; set; }
        public string LinkUrl { get; set; }
    }
}
