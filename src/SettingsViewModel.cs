/*
 * Backs the settings window: it loads the saved game path, version strings and feature flags from
 * GameSettingsModel and LauncherModel.LauncherModelSelf. It exposes commands that save the path,
 * pick a folder, wipe and reinstall the game, or download and swap in a new launcher executable.
 * The ENB toggle is stored on disk as a marker file named enable or disable under the game's
 * shaders folder, not in settings. Game reinstalls hand off to
 * MainViewModel.Instance.installGameAsync, and the commands that finish close
 * SettingsWindowView.Instance.
 */
using launcher.Core;
using launcher.Core.Logger;
using launcher.MVVM.Model;
using launcher.MVVM.View;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Forms;

namespace launcher.MVVM.ViewModel
{
    class SettingsViewModel : ObservableObject
    {
        private GameSettingsModel _gameSettingsModel;
        private bool _isGamePathEmpty;
        public bool IsGamePathEmpty { get { return _isGamePathEmpty; } set { _isGamePathEmpty = value; NotifyPropertyChanged("IsGamePathEmpty"); } }

        public RelayCommand SaveSettingsCommand { get; set; }
        public RelayCommand OpenFolderCommands { get; set; }
        public RelayCommand ReinstallGameCommand { get; set; }
        public RelayCommand ReinstallLauncherCommand { get; set; }
        public RelayCommand FixGameCommand { get; set; }

        private string _launcherVersionText = "0.0.1";
        public string LauncherVersionText { get { return _launcherVersionText; } set { _launcherVersionText = value; NotifyPropertyChanged("LauncherVersionText"); } }

        private string _gameVersionText;
        public string GameVersionText { get { return _gameVersionText; } set { _gameVersionText = value; NotifyPropertyChanged("GameVersionText"); } }

        private string _selectedPath;
        /// <summary>
        /// Only an empty string sets IsGamePathEmpty to true here; a non-empty value never resets
        /// it to false.
        /// </summary>
        public string SelectedPath { get { return _selectedPath; } set { _selectedPath = value; if (_selectedPath == string.Empty) IsGamePathEmpty = true; NotifyPropertyChanged("SelectedPath"); } }

        private bool _IsEnbEnabled;
        /// <summary>
        /// Setting true renames shaders/disable to shaders/enable, or creates shaders/enable if no
        /// disable marker exists; setting false does the reverse. Every assignment touches the
        /// disk, including the one made while loading, and the shaders folder must exist or the
        /// file calls throw.
        /// </summary>
        public bool IsEnbEnabled { get { return _IsEnbEnabled; } set { _IsEnbEnabled = value; if (_IsEnbEnabled) if (File.Exists(SelectedPath + "/shaders/disable")) File.Move(SelectedPath + "/shaders/disable", SelectedPath + "/shaders/enable"); else File.Create(SelectedPath + "/shaders/enable").Dispose(); else if (File.Exists(SelectedPath + "/shaders/enable")) File.Move(SelectedPath + "/shaders/enable", SelectedPath + "/shaders/disable"); else File.Create(SelectedPath + "/shaders/disable").Dispose(); NotifyPropertyChanged("IsEnbEnabled"); } }

        /// <summary>
        /// Collapsed by default; made visible only when the launcher's game type is eGTARmr.
        /// </summary>
        private Visibility _IsENBVisible = Visibility.Collapsed;
        public Visibility IsENBVisible { get { return _IsENBVisible; } set { _IsENBVisible = value; NotifyPropertyChanged("IsENBVisible"); } }

        
        private Visibility _fixButtonVisibility = Visibility.Collapsed;
        public Visibility FixButtonVisibility { get { return _fixButtonVisibility; } set { _fixButtonVisibility = value; NotifyPropertyChanged("FixButtonVisibility"); } }

        private LauncherModel _launcherModel;
        public SettingsViewModel()
        {
            _gameSettingsModel = GameSettingsModel.getGameSettings();
            _launcherModel = LauncherModel.LauncherModelSelf;
            SelectedPath =_gameSettingsModel.GamePath;
            LauncherVersionText = LauncherModel.LauncherModelSelf.launcher_version;
            GameVersionText = LauncherModel.LauncherModelSelf.launcher_gameversion;
            // Parses as (path non-empty || launcher_game_protect) ? false : true, so the flag is
            // true only when the path is empty and protection is off; for example, an empty path
            // with protection on gives false.
            IsGamePathEmpty = SelectedPath != "" || _launcherModel.launcher_game_protect?false : true;
            FixButtonVisibility = _launcherModel.launcher_game_protect?Visibility.Visible:Visibility.Collapsed;
            if (LauncherModel.LauncherModelSelf.launcher_game == (int)Core.Enums.E_GameType.eGTARmr)
                IsENBVisible = Visibility.Visible;

            // The shaders folder is created before the marker checks so the IsEnbEnabled setter
            // can create or rename its files.
            if (SelectedPath != "" && !Directory.Exists(SelectedPath + "/shaders/"))
                Directory.CreateDirectory(SelectedPath + "/shaders/");
            // If neither marker exists, IsEnbEnabled keeps its default of false and nothing is
            // written.
            if (File.Exists(SelectedPath + "/shaders/enable"))
                IsEnbEnabled = true;
            else if (File.Exists(SelectedPath + "/shaders/disable"))
                IsEnbEnabled = false;

            SaveSettingsCommand = new RelayCommand(o =>
            {
                _gameSettingsModel.GamePath = this.SelectedPath;
                // IsGameDownloaded reflects only whether gta_sa.exe sits directly in the chosen
                // folder.
                if (File.Exists(SelectedPath + "\\gta_sa.exe"))
                {
                    _gameSettingsModel.IsGameDownloaded = true;
                }
                else
                {
                    _gameSettingsModel.IsGameDownloaded = false;
                }
                GameSettingsModel.saveGameSettings(_gameSettingsModel);


                SettingsWindowView.Instance.Close();
            });

            OpenFolderCommands = new RelayCommand(o =>
            {
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    // Cancelling the dialog leaves the path unchanged; a chosen folder updates the
                    // in-memory settings but is written to disk only by SaveSettingsCommand.
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;
                    this.SelectedPath = dialog.SelectedPath;
                    _gameSettingsModel.GamePath = this.SelectedPath;
                }
            });

            FixGameCommand = new RelayCommand(o =>
            {
                if (System.Windows.Forms.MessageBox.Show("Все файлы в выбранном пути, не соответствующие сборке игры, будут безвозвратно удалены. Вы действительно желаете починить игру?", "Warning", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
                {
                    DirectoryInfo di = new DirectoryInfo(this.SelectedPath);
                    try
                    {
                        // Only top-level files are deleted, and subfolders are left in place.
                        // Files removed before an access error stay deleted.
                        foreach (FileInfo file in di.GetFiles())
                        {
                            file.Delete();
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                        new CustomErrorsWindow("#776 Ошибка удаления.\nСвяжитесь с администрацией.") { Owner = MainWindow.Instance }.ShowDialog();
                        return;
                    }
                    // Status is switched before the install starts; installGameAsync is not
                    // awaited, so the window closes while the download runs.
                    MainViewModel.Instance.AppStatus = Core.Enums.E_ApplicationStatus.eGameDownloading;
                    MainViewModel.Instance.installGameAsync();
                    SettingsWindowView.Instance.Close();
                }
            });

            // Same wipe-and-reinstall as FixGameCommand, but without a confirmation prompt.
            ReinstallGameCommand = new RelayCommand(o =>
            {
                DirectoryInfo di = new DirectoryInfo(SelectedPath);
                try
                {
                    foreach (FileInfo file in di.GetFiles())
                    {
                        file.Delete();
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    new CustomErrorsWindow("#777 Ошибка шрифтов.\nПерезагрузите ПК.") { Owner = MainWindow.Instance }.ShowDialog();
                    return;
                }

                MainViewModel.Instance.AppStatus = Core.Enums.E_ApplicationStatus.eGameDownloading;
                MainViewModel.Instance.installGameAsync();
                SettingsWindowView.Instance.Close();
            });

            ReinstallLauncherCommand = new RelayCommand(o =>
            {
                using (var client = new WebClient())
                {
                    // The new launcher is downloaded to launcher.tmp in the base directory, and
                    // Update_DownloadCompleted then swaps it in.
                    client.DownloadFileAsync(new Uri(_launcherModel.launcher_url), AppDomain.CurrentDomain.BaseDirectory + "/launcher.tmp");
                    client.DownloadFileCompleted += new AsyncCompletedEventHandler(Update_DownloadCompleted);
                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(Update_ProgressChanged);
                }
            });
        }

        /// <summary>
        /// Download progress is not shown in the settings window.
        /// </summary>
        private void Update_ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {

        }
        private void Update_DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
                // A failed or cancelled download shows E_LAUNCHER_API and leaves the current
                // executable untouched.
                if (e.Error != null || e.Cancelled)
                {
                    new CustomErrorsWindow(Core.Enums.ErrorCodes.E_LAUNCHER_API) { Owner = MainWindow.Instance }.ShowDialog();
                    return;
                }
                // The current executable is renamed to launcher.exe.old, which UpdaterViewModel
                // deletes on the next start. The temporary file then takes the configured name,
                // the new process is started, and this one shuts down.
                File.Move(AppDomain.CurrentDomain.BaseDirectory + "/" + _launcherModel.launcher_name_exe + ".exe", AppDomain.CurrentDomain.BaseDirectory + "/launcher.exe.old");
                File.Move(AppDomain.CurrentDomain.BaseDirectory + "/launcher.tmp", AppDomain.CurrentDomain.BaseDirectory + _launcherModel.launcher_name_exe + ".exe");
                System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + _launcherModel.launcher_name_exe + ".exe");
                System.Windows.Application.Current.Shutdown();

        }
    }
}
