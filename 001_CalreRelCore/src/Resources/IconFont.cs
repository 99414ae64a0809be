namespace CalreRel.Core.Resources
{
    /// <summary>
    /// Glyphs of the Material Design icon font (MaterialFontFamily) used by the pages.
    /// </summary>
    public static class IconFont
    {
        public const string Edit = "\U000F03EB";
        public const string Delete = "\U000F01B4";
        public const string ChevronLeft = "\U000F0141";
        public const string ChevronRight = "\U000F0142";
        public const string CalendarBlank = "\U000F00F0";
    }
}
