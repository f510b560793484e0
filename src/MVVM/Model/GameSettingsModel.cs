/*
 * Holds the user's launcher settings and stores them as indented JSON in settings.json beside the
 * program, with reads and writes serialised under one lock inside this process. Each read returns
 * a new object, so a change lasts only once that object is passed to saveGameSettings.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace launcher.MVVM.Model
{
    class GameSettingsModel
    {
        private static readonly object _lock = new object();
        private static string settingsPath = AppDomain.CurrentDomain.BaseDirectory + "/settings.json";

        public string GamePath { get; set; } = "";
        public string PlayerName { get; set; } = "";
        public int ServerID { get; set; }
        public bool IsGameDownloaded { get; set; }
        public string LauncherID { get; set; } = "";
        public string LauncherVersion { get; set; } = "";
        public string BypassVersion { get; set; } = "";
        public string ApiURL { get; set; } = "https://game.serverpanel.example";
        public string MonitorURL { get; set; } = "https://node7.serverpanel.example";

        public static GameSettingsModel getGameSettings()
        {
            lock (_lock)
            {
                // Properties absent from the JSON keep their initialisers; a file with only
                // LauncherID gives PlayerName "". A missing file throws.
                return JsonConvert.DeserializeObject<GameSettingsModel>(File.ReadAllText(settingsPath));
            }
        }

        public static void saveGameSettings(GameSettingsModel model)
        {
            lock (_lock)
            {
                File.WriteAllText(settingsPath, JsonConvert.SerializeObject(model, Formatting.Indented));
            }
        }
    }
}
