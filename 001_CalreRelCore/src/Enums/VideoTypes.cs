/*
 * Video source kinds; the values skip 20, going 10, 30, 40, 50.
 */
namespace CalreRel.Core.Enums
{
    public enum VideoTypes
    {
        File = 10,
        Youtube = 30,
        Vimeo = 40,
        Urls = 50,
    }
}
