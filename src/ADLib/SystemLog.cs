/*
 * Every message gets a tag, [ERR] or [EXCEPTION], and goes through Write, which adds a millisecond
 * timestamp; for an exception the text is its ToString, so the type and stack trace are included.
 */
using System;
using System.IO;

namespace ADLib
{
    /// <summary>
    /// Appends timestamped lines to SystemLog.txt beside the exe.
    /// </summary>
    static class SystemLog
    {
        private static readonly object m_lock = new object();

        public static void ERROUT(string msg)
        {
            Write("[ERR] " + msg);
        }
        public static void ExceptionLog(Exception ex)
        {
            Write("[EXCEPTION] " + ex);
        }
        private static void Write(string line)
        {
            // The lock makes concurrent callers append one at a time, so their lines are not mixed
            // together in the file.
            lock (m_lock)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SystemLog.txt"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {line}{Environment.NewLine}");
            }
        }
    }
}
