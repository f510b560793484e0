/*
 * Runs the install, repair and archive jobs and a settings round trip on real files. xUnit makes a
 * new instance for each test, so each test gets its own random temp folders (one served, one as
 * the game folder) and a free loopback port. Dispose stops the listener and deletes both folders.
 * Two tests read and overwrite the settings.json beside the test binary, so that file must exist
 * and keeps their changes afterwards.
 */
using launcher.Core.Modules;
using launcher.MVVM.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace launcher.Tests
{
    // The view models can't load without WPF, so each job runs through the modules as its view model calls them,
    // against a local HttpListener that serves the files a test writes into `served`.
    public class LauncherJobsTests : IDisposable
    {
        /// <summary>
        /// The nested path exercises the downloader's folder creation and the validator's path
        /// joining.
        /// </summary>
        private static readonly string[] gameFiles = { "gta_sa.exe", "samp.exe", "models/gta3.img" };
        private string served = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private string game = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private HttpListener listener = new HttpListener();
        private string url;

        public LauncherJobsTests()
        {
            // served/game/models has to exist before publishGame writes models/gta3.img into it.
            Directory.CreateDirectory(served + "/game/models");
            Directory.CreateDirectory(game);
            // Binding port 0 lets the OS choose a free port, which is read and released so that
            // HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            // The serve loop runs in the background for the lifetime of the instance and is not
            // awaited.
            Task.Run(serve);
        }

        private async Task serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                // Maps the request path onto served, for example /game/models/gta3.img to
                // served/game/models/gta3.img. Any other path gets 404, which the downloader turns
                // into HttpRequestException.
                string file = served + Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                if (File.Exists(file))
                {
                    byte[] bytes = File.ReadAllBytes(file);
                    // Setting the length gives the downloader a Content-Length, so it can report
                    // percentages.
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
            Directory.Delete(served, true);
            Directory.Delete(game, true);
        }

        private void publishGame()
        {
            var hashes = new List<string>();
            foreach (string file in gameFiles)
            {
                // Each file gets 200000 bytes of a pattern scaled by its name length; samp.exe
                // (length 8) gives 0, 8, 16 and so on. With 81920-byte reads each file arrives in
                // at least three chunks, so some reports fall below 100 percent.
                byte[] bytes = Enumerable.Range(0, 200000).Select(i => (byte)(i * file.Length)).ToArray();
                File.WriteAllBytes(served + "/game/" + file, bytes);
                // The hex is lowercase, while getMD5 returns uppercase, so the validator's
                // case-insensitive comparison is exercised.
                string md5 = BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(bytes)).Replace("-", "").ToLower();
                hashes.Add(string.Format("\"{0}\": \"{1}\"", file, md5));
            }
            // Built by hand as {"name": "md5", ...}; none of the names need JSON escaping.
            File.WriteAllText(served + "/hashes.json", "{" + string.Join(",", hashes) + "}");
        }

        private void saveGamePath()
        {
            // CheckModificatedFiles takes its game folder from settings.json, so the file is
            // rewritten to point at this test's folder.
            GameSettingsModel settings = GameSettingsModel.getGameSettings();
            settings.GamePath = game;
            GameSettingsModel.saveGameSettings(settings);
        }

        [Fact]
        public async Task InstallsTheGameFileByFile()
        {
            publishGame();
            var downloader = new DownloaderNew();
            var progress = new List<launcher.Core.Events.DownloadProgressChangedEventArgs>();
            downloader.ProgressChanged += (s, e) => progress.Add(e);

            Dictionary<string, string> filesHashes = new FilesValidator().GetFilesDictionary(url + "/hashes.json");
            await downloader.DownloadFilesAsync(url + "/game", game, filesHashes);

            foreach (string file in gameFiles)
                Assert.Equal(File.ReadAllBytes(served + "/game/" + file), File.ReadAllBytes(game + "/" + file));
            // The final report for a file reaches 100 percent once received equals Content-Length.
            Assert.Contains(progress, e => e.FileName == "models/gta3.img" && e.ProgressPercentage == 100);
            // An earlier chunk shows an intermediate report: 81920 of 200000 bytes gives 40
            // percent, 0.08 of 0.19 MB.
            Assert.Contains(progress, e => e.ProgressPercentage < 100 && e.RecivedWeight < e.TotalFileWeight);

            // The 404 throws in EnsureSuccessStatusCode before File.Create runs, so no empty file
            // is left behind.
            await Assert.ThrowsAsync<HttpRequestException>(() => downloader.DownloadFilesAsync(url + "/game", game, new[] { "missing.dll" }));
            Assert.False(File.Exists(game + "/missing.dll"));
        }

        [Fact]
        public async Task ChecksTheGameAndRestoresOnlyBrokenFiles()
        {
            publishGame();
            saveGamePath();
            var validator = new FilesValidator();
            Dictionary<string, string> filesHashes = validator.GetFilesDictionary(url + "/hashes.json");
            await new DownloaderNew().DownloadFilesAsync(url + "/game", game, filesHashes);
            Assert.Null(validator.CheckModificatedFiles(filesHashes));

            // Changing one file and deleting another covers both the hash-mismatch case and the
            // missing-file case.
            File.AppendAllText(game + "/gta_sa.exe", "cheat");
            File.Delete(game + "/models/gta3.img");
            string result = validator.CheckModificatedFiles(filesHashes);
            // The list is sorted so the assertion does not depend on the order of the dictionary.
            Assert.Equal(new[] { "gta_sa.exe", "models/gta3.img" }, result.Split('\n').OrderBy(f => f));

            // Passing the newline-joined result back as a file list downloads only the broken
            // files again.
            await new DownloaderNew().DownloadFilesAsync(url + "/game", game, result.Split('\n'));
            Assert.Null(validator.CheckModificatedFiles(filesHashes));
        }

        [Fact]
        public async Task DownloadsTheGameArchive()
        {
            // Byte values wrap from 255 back to 0, which gives a known 100000-byte body.
            byte[] archive = Enumerable.Range(0, 100000).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(served + "/game.zip", archive);

            // The archive is saved as game.zip in the target folder, whatever name the URL has.
            await new DownloaderNew().DownloadZipFileAsync(url + "/game.zip", game);

            Assert.Equal(archive, File.ReadAllBytes(game + "/game.zip"));
        }

        [Fact]
        public void SavedSettingsAreReadBack()
        {
            GameSettingsModel settings = GameSettingsModel.getGameSettings();
            settings.GamePath = game;
            settings.PlayerName = "Ivan_Ivanov";
            settings.ServerID = 1;
            settings.IsGameDownloaded = true;
            GameSettingsModel.saveGameSettings(settings);

            GameSettingsModel read = GameSettingsModel.getGameSettings();
            Assert.Equal(game, read.GamePath);
            Assert.Equal("Ivan_Ivanov", read.PlayerName);
            Assert.Equal(1, read.ServerID);
            Assert.True(read.IsGameDownloaded);

            // A settings file that holds only LauncherID shows that absent properties read back as
            // their "" initialisers; the file is left in this state.
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "/settings.json", "{\"LauncherID\": \"ZGVtb18x\"}");
            read = GameSettingsModel.getGameSettings();
            Assert.Equal("", read.PlayerName);
            Assert.Equal("", read.BypassVersion);
        }
    }
}
