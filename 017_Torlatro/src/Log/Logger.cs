/*
 * Static facade over one log4net logger named after this class. The exception overloads build
 * their text through Describe.
 */
using System;
using log4net;

namespace Torlatro.Log
{
    /// <summary>
    /// The program's log, written through log4net. The optional texts name where and what failed,
    /// the number is the source line the caller gives.
    /// </summary>
    public static class Logger
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Logger));

        public static void Info(string message)
        {
            Log.Info(message);
        }

        public static void Trace(string message)
        {
            // Trace uses log4net's Debug level, since ILog offers nothing lower.
            Log.Debug(message);
        }

        public static void Debug(Exception exception, string source = null, string message = null, int line = 0)
        {
            Log.Debug(Describe(source, message, line), exception);
        }

        public static void Warning(Exception exception, string source = null, string message = null, int line = 0)
        {
            Log.Warn(Describe(source, message, line), exception);
        }

        public static void Error(Exception exception, string source = null, string message = null, int line = 0)
        {
            Log.Error(Describe(source, message, line), exception);
        }

        public static void Error(string message, Exception exception)
        {
            // Unlike the overload above, this passes the message through exactly as given.
            Log.Error(message, exception);
        }

        private static string Describe(string source, string message, int line)
        {
            return line == 0 ? $"{source} {message}".Trim() : $"{source} {message} ({line})".Trim();
        }
    }
}
