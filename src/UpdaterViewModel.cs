/*
 * Runs the startup screen: it loads settings.json, asks the launcher API for this launcher's
 * configuration, and then either moves on to the main screen or self-updates. The flow is
 * constructor, then setView, then getLauncherInformation, then checkVersion. An update downloads
 * launcher.tmp, renames the running executable to launcher.exe.old, moves the download into place,
 * records the new version in settings, starts it and shuts down. On the next run the versions
 * match, the leftover .old file is deleted and MainWindowViewModel.MainWindowSelf.CurrentView is
 * replaced with a MainViewModel.
 */
using launcher.Core;
using launcher.Core.Logger;
using launcher.MVVM.View;
using System;
using System.ComponentModel;
using System.IO;
using launcher.MVVM.Model;
using Newtonsoft.Json;
using System.Net;
using launcher.Core.Enums;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace launcher.MVVM.ViewModel
{
    class UpdaterViewModel : ObservableObject
    {
        private string _loadingUpdateText = "Проверка обновлений..";
        public string LoadingUpdateText { get { return _loadingUpdateText; } set { _loadingUpdateText = value; NotifyPropertyChanged("LoadingUpdateText"); } }
        private double _loadingUpdateProgress;
        public double LoadingUpdateProgress { get { return _loadingUpdateProgress; } set { _loadingUpdateProgress = value; NotifyPropertyChanged("LoadingUpdateProgress"); } }
        private string _projectLogo;
        public string ProjectLogo { get { return _projectLogo; } set { _projectLogo = value; NotifyPropertyChanged("ProjectLogo");  } }
        private GameSettingsModel gameSettingsModel;
        private LauncherModel launcherModel;
        public UpdaterViewModel()
        {
            try
            {
                // Without settings.json in the base directory, the error window is shown and the
                // application is shut down; any exception from loading is shown in a message box
                // instead.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "/settings.json"))
                {

                    if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "/logs"))
                        Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "/logs");
                    gameSettingsModel = GameSettingsModel.getGameSettings();
                    setView();
                }
                else
                {
                    showError(ErrorCodes.E_LAUNCHER_SETTINGS);
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// async void, so the constructor returns before the API reply arrives; checkVersion is
        /// skipped when no launcher data was deserialized.
        /// </summary>
        private async void setView()
        {
            await getLauncherInformation();
            if (launcherModel != null)
                checkVersion();
        }
        private string getLauncherID()
        {
            try
            {
                // LauncherID is Base64 text whose UTF-8 decoding is split at '_' and the second
                // part used, so a decoded "x_15" gives "15". Invalid Base64 or a missing '_' shows
                // E_LAUNCHER_ID and returns null, which concatenates into the URL as an empty
                // string.
                byte[] bytes = Convert.FromBase64String(gameSettingsModel.LauncherID);
                return System.Text.Encoding.UTF8.GetString(bytes).Split('_')[1];
            }
            catch
            {
                showError(ErrorCodes.E_LAUNCHER_ID);
                return null;
            }
        }

        private async Task getLauncherInformation()
        {
             try
            {
                string url = gameSettingsModel.ApiURL + "/main/get/launcher/" + getLauncherID();
                HttpClient client = new HttpClient();
                 // The launcher endpoint is called with POST and an empty body.
                 string json = await (await client.PostAsync(new Uri(url), null)).Content.ReadAsStringAsync();
                    launcherModel = JsonConvert.DeserializeObject<LauncherModel>(json);
                    Logger.WriteLog("Информация с сервера получена", "api_info");
                    // An empty logo falls back to the bundled dark logo; otherwise the logo URL is
                    // used both on screen and as the window icon.
                    if(launcherModel.launcher_logo == null || launcherModel.launcher_logo == "" || launcherModel.launcher_logo == string.Empty)
                    {
                        ProjectLogo = "/launcher;component/Assets/logo-dark.png";
                    }
                    else
                    {
                        ProjectLogo = launcherModel.launcher_logo;
                        Application.Current.MainWindow.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(launcherModel.launcher_logo));
                    }
                
            }
            catch
            {
                showError(ErrorCodes.E_LAUNCHER_API);
                Logger.WriteLog("Ошибка получения API", ErrorCodes.E_LAUNCHER_API);
            }
        }

        private async void checkVersion()
        {
            // Plain string equality: any difference from the stored LauncherVersion, older or
            // newer, triggers a download.
            if (launcherModel.launcher_version.Equals(gameSettingsModel.LauncherVersion))
            {
                LoadingUpdateText = "Проверка версии..";
                // The subscription check compares status with the string "false" and runs only
                // when the versions match.
                if (launcherModel.status == "false")
                {
                    showError("Истек срок подписки");
                    Logger.WriteLog("Закончилась подписка", "status");
                    Application.Current.Shutdown();
                }
                Logger.WriteLog("Обновления не требуются", "Version");
                // launcher.exe.old is the previous executable left by a self-update and is removed
                // once the new version has started.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "/launcher.exe.old"))
                        File.Delete(AppDomain.CurrentDomain.BaseDirectory + "/launcher.exe.old");

                await Task.Delay(1000);
                MainWindowViewModel.MainWindowSelf.CurrentView = new MainViewModel();
                LoadingUpdateText = "Проверка версии...";
            }
            else
            {
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "/launcher.exe.old"))
                    File.Delete(AppDomain.CurrentDomain.BaseDirectory + "/launcher.exe.old");
                using (var client = new WebClient())
                {
                    Logger.WriteLog("Подготовка к скачиванию", "app_update_start");
                    client.DownloadFileAsync(new Uri(launcherModel.launcher_url), AppDomain.CurrentDomain.BaseDirectory + "/launcher.tmp");
                    client.DownloadFileCompleted += new AsyncCompletedEventHandler(Update_DownloadCompleted);
                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(Update_ProgressChanged);
                }
            }
        }

        private void Update_ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100 and drives both the bar and the text; for
            // example, 42 gives "Обновление.. 42%".
            LoadingUpdateProgress = e.ProgressPercentage;
            LoadingUpdateText = string.Format("Обновление.. {0}%", e.ProgressPercentage);
        }
        private void Update_DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled)
            {
                showError(ErrorCodes.E_LAUNCHER_API);
                Application.Current.Shutdown();
                return;
            }
            // The running assembly is moved aside first; if placing the new file then fails, it is
            // moved back before shutdown.
            File.Move(System.Windows.Application.ResourceAssembly.Location, AppDomain.CurrentDomain.BaseDirectory + "/launcher.exe.old");
            try
            {
                File.Move(AppDomain.CurrentDomain.BaseDirectory + "/launcher.tmp", AppDomain.CurrentDomain.BaseDirectory + launcherModel.launcher_name_exe + ".exe");
            }
            catch
            {
                showError("#13 (move exe)");
                Logger.WriteLog("Ошибка при обновлении, код #13", "update_error");
                File.Move(AppDomain.CurrentDomain.BaseDirectory + "/launcher.exe.old", System.Windows.Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
                return;
            }
            // The new version is saved only after the file swap succeeds, so the next start takes
            // the matching-version branch.
            gameSettingsModel.LauncherVersion = launcherModel.launcher_version;
            GameSettingsModel.saveGameSettings(gameSettingsModel);
            try
            {
                System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + launcherModel.launcher_name_exe + ".exe");
                Logger.WriteLog("Обновление лаунчера успешно", "update_ok");
            }
            catch
            {
                showError("#12 (start exe)");
                Logger.WriteLog("Ошибка запуска файла, код #12", "app_start");
            }
            
            // Shutdown happens whether or not the new executable started.
            Application.Current.Shutdown();
        }

        private void showError(string error_code)
        {
            // Modal and owned by MainWindow.Instance, so the calling code waits here until the
            // error window is closed.
            new CustomErrorsWindow(error_code) { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen, Owner = MainWindow.Instance }.ShowDialog();
        }
    }
}
