/*
 * Drives one server tile: the constructor starts an endless poll of a monitoring API for the
 * server's hostname and player counts, and ChooseServerCommand marks the tile as the selected
 * server. Selection state lives in MainViewModel.Instance, whose ServerID and ServersList are read
 * and written here, and the chosen ID is persisted to game settings. ServerID is used as the
 * tile's index both in ServersList and in the label table.
 */
using launcher.Core;
using launcher.Core.Logger;
using launcher.MVVM.Model;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace launcher.MVVM.ViewModel
{
    class ServerPlateViewModel : ObservableObject
    {
        private string _serverPlayers;
        private string _serverName;
        /// <summary>
        /// Layout offset for the hostname: 0 for short names, -150 once the hostname is longer than
        /// 13 characters.
        /// </summary>
        private int _hostnameCharsCount;
        private string _serverLogoText;

        private GameSettingsModel model;
        public string ServerPlayers { get { return _serverPlayers; } set { _serverPlayers = value; NotifyPropertyChanged("ServerPlayers"); } }
        public string ServerName { get { return _serverName; } set { _serverName = value; NotifyPropertyChanged("ServerName"); } }
        public int HostnameCharsCount { get { return _hostnameCharsCount; } set { _hostnameCharsCount = value; NotifyPropertyChanged("HostnameCharsCount"); } }
        public string ServerLogoText { get { return _serverLogoText; } set { _serverLogoText = value; NotifyPropertyChanged("ServerLogoText"); } }
        public int ServerID { get; set; }
        public RelayCommand ChooseServerCommand { get; set; }
        /// <summary>
        /// Ordinal labels used as ServerName, indexed by ServerID; with ten entries, ServerID must
        /// be 0 to 9.
        /// </summary>
        private string[] numbersToString = { "Первый", "Второй", "Третий", "Четвертый", "Пятый", "Шестой", "Седьмой", "Восьмой", "Девятый", "Десятый" };

        private string _choosedServerColor;
        private string _serverHostname;

        public ServerPlateViewModel() { }

        public ServerPlateViewModel(string ip, ushort port)
        {

            updateStats(ip, port);
            ChooseServerCommand = new RelayCommand(o =>
            {
                // The previous ID is captured so that tile can be un-highlighted; if the same tile
                // is chosen again, it stays white instead of being cleared.
                int previousServerID = MainViewModel.Instance.ServerID;
                MainViewModel.Instance.ServerID = ServerID;
                MainViewModel.Instance.ServersList[MainViewModel.Instance.ServerID].ChoosedServerColor = "#ffffff";
                if (previousServerID != MainViewModel.Instance.ServerID)
                    MainViewModel.Instance.ServersList[previousServerID].ChoosedServerColor = "Transparent";
                model = GameSettingsModel.getGameSettings();
                model.ServerID = ServerID;
                GameSettingsModel.saveGameSettings(model);
            });
        }

        public string ChoosedServerColor { get { return _choosedServerColor; } set { _choosedServerColor = value; NotifyPropertyChanged("ChoosedServerColor"); } }
        public string ServerHostname { get { return _serverHostname; } set { _serverHostname = value; NotifyPropertyChanged("ServerHostname"); } }

        private async void updateStats(string ip, ushort port)
        {
            // Each pass makes one request and then waits 15 seconds; the loop never ends.
            while (true)
            {
                await Task.Run(async () =>
                {
                    using (var client = new HttpClient())
                    {
                        try
                        {
                            var resp = await client.GetAsync(string.Format("{0}/api/get.php?ip={1}&port={2}", GameSettingsModel.getGameSettings().MonitorURL, ip, port));

                            var json = await resp.Content.ReadAsStringAsync();
                            // A body containing "error" anywhere is treated as a failure and
                            // handled by the catch below.
                            if (json.Contains("error"))
                                throw new Exception("Error");
                            MessageExample m = JsonConvert.DeserializeObject<MessageExample>(json);

                            this.ServerName = numbersToString[this.ServerID];
                            this.ServerHostname = m.success.hostname;
                            // Example: a 14-character hostname sets HostnameCharsCount to -150,
                            // and a 13-character one sets it to 0.
                            if (this.ServerHostname.Length > 13)
                                this.HostnameCharsCount = -150;
                            else
                                this.HostnameCharsCount = 0;
                            this.ServerPlayers = string.Format("{0} / {1}", m.success.players, m.success.maxplayers);
                        }
                        catch
                        {
                            this.ServerName = numbersToString[this.ServerID];
                            // On any failure, the main view's ServerName falls back to the
                            // currently selected tile's last known hostname, which is null before
                            // that tile has had a successful poll.
                            MainViewModel.Instance.ServerName = MainViewModel.Instance.ServersList[MainViewModel.Instance.ServerID].ServerHostname;
                            this.ServerPlayers = "0 / 0";
                        }

                    }

                });
                await Task.Delay(15000);
            }

        }
    }

    /// <summary>
    /// Shape of the monitoring API reply as deserialized by Newtonsoft.Json; the lowercase property
    /// names match the JSON keys.
    /// </summary>
    public class MessageExample
    {
        public string status { get; set; }
        public ServerExample success { get; set; }
    }

    public class ServerExample
    {
        public string hostname { get; set; }
        public int players { get; set; }
        public int maxplayers { get; set; }
    }
}
