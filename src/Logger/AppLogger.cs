/*
 * Appends one line per call (time, level and message) to the file named by the LogFile setting, or
 * UnitMaster.log; the lock keeps concurrent calls from interleaving.
 */
using System;
using System.Configuration;
using System.IO;

namespace RenleTro.Logger
{
    public enum LogLevel { FATAL, ERROR, CRITICAL }

    /// <summary>Writes one timestamped line a call to the log file that App.config names.</summary>
    public static class AppLogger
    {
        private static readonly object Sync = new object();

        public static string LogFile { get; } = ConfigurationManager.AppSettings["LogFile"] ?? "UnitMaster.log";

        public static void LogMsg(LogLevel level, string format, params object[] args)
        {
            // Without args the text is written unformatted, so braces inside an interpolated
            // message are kept.
            var message = args == null || args.Length == 0 ? format : string.Format(format, args);
            lock (Sync)
            {
                File.AppendAllText(LogFile, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {message}{Environment.NewLine}");
            }
        }
    }
}
