/*
 * Sends every MvvmCross log entry, at all levels, to Logs.Log as "level:message" text together
 * with any attached exception.
 */
using System;
using MvvmCross.Logging;

namespace CalreRel.Core
{
    public class DebugTrace : IMvxLog
    {
        public bool IsLogLevelEnabled(MvxLogLevel logLevel)
        {
            return true;
        }

        public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
        {
            Logs.Log(exception, $"{logLevel}:{messageFunc()}");
            return true;
        }
    }
}
