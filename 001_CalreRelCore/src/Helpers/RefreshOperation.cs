/*
 * A disposable handle built from a RefreshSemaphore; neither its constructor nor Dispose does any
 * work.
 */
using System;

namespace CalreRel.Core.Helpers
{
    public class RefreshOperation : IDisposable
    {
        internal RefreshOperation(RefreshSemaphore itemlockable)
        {
        }

        public void Dispose()
        {
            
        }
    }
}
