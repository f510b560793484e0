/*
 * Describes a launcher as the API serves it: status, name, versions, game, hash and bypass URLs,
 * server addresses, buttons and news arrays.
 */
using System.Collections.Generic;

namespace launcher.MVVM.Model
{
    class LauncherModel
    {
        /// <summary>
        /// The constructor overwrites this public static field, so it refers to the latest instance
        /// created and is null before any instance exists.
        /// </summary>
        public static LauncherModel LauncherModelSelf;

        public LauncherModel()
        {
            LauncherModelSelf = this;
        }

        public string status { get; set; }
        public string launcher_name { get; set; }
        public string launcher_name_exe { get; set; }
        public string launcher_version { get; set; }
        public string launcher_gameversion { get; set; }
        public string launcher_url { get; set; }
        public string launcher_logo { get; set; }
        public int launcher_game { get; set; }
        public bool launcher_game_protect { get; set; }
        public int launcher_download_type { get; set; }
        public string launcher_gameurl { get; set; }
        public string launcher_game_hashurl { get; set; }
        public string launcher_url_bypass { get; set; }
        public string launcher_version_bypass { get; set; }
        public string[] launcher_ips { get; set; }
        public Dictionary<string, string> launcher_buttons { get; set; }
        public string[] launcher_news_titles { get; set; }
        public string[] launcher_news_texts { get; set; }
        public string[] launcher_news_images { get; set; }
        public string[] launcher_news_urls { get; set; }
    }
}
