/*
 * Toolbar item kinds numbered 0 to 5; Standard is the default value.
 */
namespace CalreRel.Core.Enums
{
    public enum ToolbarItemType
    {
        Standard = 0,
        Cancel = 1,
        Done = 2,
        Add = 3,
        Refresh = 4,
        Search = 5
    }
}
