/*
 * Asynchronous contract that yields a chosen video file as a string.
 */
using System.Threading.Tasks;

namespace CalreRel.Core.FormsVideoLibrary
{
    public interface IVideoPicker
    {
        Task<string> GetVideoFileAsync();
    }
}
