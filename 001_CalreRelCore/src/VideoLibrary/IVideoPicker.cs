/*
 * One asynchronous call that returns a picked video file as a string.
 */
using System.Threading.Tasks;

namespace CalreRel.Core.VideoLibrary
{
    public interface IVideoPicker
    {
        Task<string> GetVideoFileAsync();
    }
}
