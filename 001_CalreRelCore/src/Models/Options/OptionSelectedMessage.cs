/*
 * Empty marker sent under the "optionselected" key when an option toggles; it carries no data.
 */
namespace CalreRel.Core.Models.Options
{
    public class OptionSelectedMessage
    {
    }
}
