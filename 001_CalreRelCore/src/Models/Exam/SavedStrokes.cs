using SkiaSharp;

namespace CalreRel.Core.Models.Exam
{
    /// <summary>A finished pen or eraser stroke drawn over a question or book page.</summary>
    public class SavedStrokes
    {
        public SKPath Path { get; set; }
        public SKColor Color { get; set; }
        public float StrokeWidth { get; set; }
        public SKBlendMode BlendMode { get; set; }
    }
}
