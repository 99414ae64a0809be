/*
 * Supplies the path of a storage folder as a string through one synchronous member.
 */
namespace CalreRel.Core.Services.Interfaces
{
    public interface IFileService
    {
        string GetStorageFolderPath();
    }
}
