/*
 * An empty class whose internal constructor limits creation to its own assembly.
 */
using System.Collections.Concurrent;

namespace CalreRel.Core.Helpers
{
    public class RefreshSemaphore
    {
        internal RefreshSemaphore()
        {
        }
    }
}
