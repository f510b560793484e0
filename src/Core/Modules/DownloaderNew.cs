/*
 * Streams files over HTTP to disk and raises ProgressChanged after every buffer written. Every
 * public method ends in downloadFileAsync: the list form fetches each non-blank name in turn, one
 * at a time, from url/name to path/name; the dictionary form passes on only its keys and ignores
 * the hash values; the zip form saves to path/game.zip. A failing status throws
 * HttpRequestException, which ends a batch before that file is created.
 */
using launcher.Core.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace launcher.Core.Modules
{
    class DownloaderNew
    {
        /// <summary>
        /// A double, so the megabyte divisions in progress reports keep their fractions.
        /// </summary>
        private const double megabyte = 1024 * 1024;
        private HttpClient client = new HttpClient();

        public event EventHandler<DownloadProgressChangedEventArgs> ProgressChanged;

        public async Task DownloadFilesAsync(string url, string path, string[] files)
        {
            foreach (string file in files.Where(f => f.Trim() != ""))
            {
                await downloadFileAsync(url + "/" + file, path + "/" + file, file);
            }
        }

        public Task DownloadFilesAsync(string url, string path, Dictionary<string, string> files)
        {
            return DownloadFilesAsync(url, path, files.Keys.ToArray());
        }

        public Task DownloadZipFileAsync(string url, string path)
        {
            return downloadFileAsync(url, path + "/game.zip", "game.zip");
        }

        private async Task downloadFileAsync(string url, string target, string fileName)
        {
            // Creates any nested folders a name such as models/gta3.img needs before the file is
            // opened.
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                // Without a Content-Length header total is 0, so each report gives 0 percent and 0
                // total megabytes.
                long total = response.Content.Headers.ContentLength ?? 0;
                long received = 0;
                byte[] buffer = new byte[81920];
                using (var input = await response.Content.ReadAsStreamAsync())
                using (var output = File.Create(target))
                {
                    int read;
                    while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await output.WriteAsync(buffer, 0, read);
                        received += read;
                        // For example, 81920 of 200000 bytes gives 8192000 / 200000 = 40 percent;
                        // received is a long, so received * 100 does not overflow.
                        ProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs
                        {
                            FileName = fileName,
                            ProgressPercentage = total > 0 ? (int)(received * 100 / total) : 0,
                            RecivedWeight = Math.Round(received / megabyte, 2),
                            TotalFileWeight = Math.Round(total / megabyte, 2)
                        });
                    }
                }
            }
        }
    }
}
