namespace CalreRel.Core.Models
{
    /// <summary>Which corner of the answer sheet a detected square marks.</summary>
    public enum SquarePosition
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    /// <summary>
    /// A corner mark found on the answer sheet: X and Y are its centre, in camera preview pixels.
    /// A square with no size reports that its corner was lost. The OMR reader also uses Square for
    /// scan lines, where Width/Height are end coordinates.
    /// </summary>
    public class Square
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public SquarePosition Position { get; set; }

        public bool IsEmpty => Width <= 0 || Height <= 0;
    }
}
