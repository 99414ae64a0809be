namespace CalreRel.Core.Pages.SmartBook
{
    /// <summary>What a touch on the smart book page does: pan and zoom, draw, or erase.</summary>
    public enum ToolModes
    {
        Hand,
        Pencil,
        Eraser
    }
}
