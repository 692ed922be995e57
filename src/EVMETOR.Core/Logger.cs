/*
 * Adds timestamped lines tagged INFO or ERROR to a fixed log file in the program folder. Each call
 * opens the file, appends to it and closes it.
 */
using System;
using System.IO;

namespace EVMETOR.Core
{
    /// <summary>
    /// 日志，写入程序目录下的PGDataTool.log
    /// </summary>
    public static class Logger
    {
        private static readonly string LogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PGDataTool.log");

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Error(Exception ex, bool showDetail)
        {
            // showDetail chooses the full ToString text, with type and stack trace, over the
            // message alone.
            Write("ERROR", showDetail ? ex.ToString() : ex.Message);
        }

        private static void Write(string level, string message)
        {
            // The time is local time. The trailing newline ends each entry, so a multi-line
            // exception text runs on across the following lines.
            File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}", DateTime.Now, level, message, Environment.NewLine));
        }
    }
}
