/*
 * Appends lines of the form "[time] [tag] text" to logs/launcher.log under the application's base
 * folder.
 */
using System;
using System.IO;

namespace launcher.Core.Logger
{
    static class Logger
    {
        private static readonly object _lock = new object();

        public static void WriteLog(string text, string tag)
        {
            lock (_lock)
            {
                // The lock keeps threads in this process from interleaving lines; the logs folder
                // must already exist, since AppendAllText creates only the file.
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "/logs/launcher.log",
                    string.Format("[{0:yyyy-MM-dd HH:mm:ss}] [{1}] {2}{3}", DateTime.Now, tag, text, Environment.NewLine));
            }
        }
    }
}
