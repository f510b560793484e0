/*
 * Checks installed game files against a JSON map of file name to MD5. GetFilesDictionary downloads
 * and parses the map. CheckModificatedFiles takes the game folder from settings.json and returns
 * the names that are absent or whose hash differs, joined by newlines, or null when none differ.
 */
using launcher.MVVM.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace launcher.Core.Modules
{
    class FilesValidator
    {
        public Dictionary<string, string> GetFilesDictionary(string url)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(client.DownloadString(url));
            }
        }

        public string CheckModificatedFiles(Dictionary<string, string> files)
        {
            string gamePath = GameSettingsModel.getGameSettings().GamePath;
            // Hashes are compared ignoring case, so a lowercase listed hash matches the uppercase
            // hex that getMD5 returns.
            string[] modificated = files.Where(f => !File.Exists(gamePath + "/" + f.Key)
                || !getMD5(gamePath + "/" + f.Key).Equals(f.Value, StringComparison.OrdinalIgnoreCase))
                .Select(f => f.Key).ToArray();
            return modificated.Length == 0 ? null : string.Join("\n", modificated);
        }

        private string getMD5(string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
            }
        }
    }
}
