/*
 * Carries one download progress report: file name, whole percent, and megabytes received and
 * expected, as DownloaderNew fills them.
 */
using System;

namespace launcher.Core.Events
{
    class DownloadProgressChangedEventArgs : EventArgs
    {
        public string FileName { get; set; }
        public int ProgressPercentage { get; set; }
        public double RecivedWeight { get; set; }
        public double TotalFileWeight { get; set; }
    }
}
