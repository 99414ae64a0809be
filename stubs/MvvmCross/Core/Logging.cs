// Stand-in for MvvmCross (not served by any registry here): the logging contract implemented by
// the app's DebugTrace and resolved by Logs.Instance, plus the default provider a setup registers.
using System;
using System.Diagnostics;

namespace MvvmCross.Logging
{
    public enum MvxLogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
    }

    public interface IMvxLog
    {
        bool IsLogLevelEnabled(MvxLogLevel logLevel);
        bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor(string name);
    }

    /// <summary>Default provider: Warn and above go to standard error (the phone's log), the rest to Trace.</summary>
    internal sealed class MvxLogProvider : IMvxLogProvider
    {
        public IMvxLog GetLogFor(string name) => new ConsoleLog(name);

        private sealed class ConsoleLog : IMvxLog
        {
            private readonly string _name;
            public ConsoleLog(string name) => _name = name;

            public bool IsLogLevelEnabled(MvxLogLevel logLevel) => true;

            public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
            {
                if (messageFunc == null && exception == null) return true;
                var text = messageFunc?.Invoke() ?? "";
                if (formatParameters != null && formatParameters.Length > 0) text = string.Format(text, formatParameters);
                var line = $"[{_name}] {logLevel}: {text}{(exception == null ? "" : Environment.NewLine + exception)}";
                if (logLevel >= MvxLogLevel.Warn) Console.Error.WriteLine(line);
                else Trace.WriteLine(line);
                return true;
            }
        }
    }

    /// <summary>Framework-internal logging through the registered IMvxLogProvider.</summary>
    internal static class MvxLog
    {
        public static void Error(string message, Exception exception) => Write(MvxLogLevel.Error, message, exception);
        public static void Warn(string message) => Write(MvxLogLevel.Warn, message, null);

        private static void Write(MvxLogLevel level, string message, Exception exception)
        {
            try
            {
                var ioc = (MvvmCross.IoC.MvxIoCProvider)Mvx.IoCProvider;
                var provider = ioc.IsRegistered(typeof(IMvxLogProvider)) ? ioc.Resolve<IMvxLogProvider>() : new MvxLogProvider();
                provider.GetLogFor("MvvmCross").Log(level, () => message, exception);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"MvvmCross {level}: {message} {exception} (logging failed: {e.Message})");
            }
        }
    }
}
