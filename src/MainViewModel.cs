using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using launcher.Core;
using launcher.Core.Enums;
using launcher.Core.Events;
using launcher.Core.Logger;
using launcher.Core.Modules;
using launcher.MVVM.Model;
using launcher.MVVM.View;

namespace launcher.MVVM.ViewModel
{
    /// <summary>
    /// View model of the main window. Instance points to the object built last.
    /// </summary>
    class MainViewModel : ObservableObject
    {
        #region DATA UNBINDING VARIABLES
        private ObservableCollection<Visibility> _upperPanelVisibility;
        private ObservableCollection<string> _buttonText;
        private ObservableCollection<RelayCommand> _upperButtonCommands;

        private int _serverID;
        public static MainViewModel Instance = null;
        private LauncherModel _launcherModel;
        private GameSettingsModel _gameSettingsModel;
        private ObservableCollection<ServerPlateViewModel> _serversList;
        private Visibility _accountIconVisibility;
        private Visibility _nickVisibility = Visibility.Hidden;
        private string _playerNickName;
        private string _isNickTrueColor = "#000000";
        private bool _isNickTipShown = false;

        private string[] game_versions = new string[] { "SAMP 0.3.7", "CRMP 0.3e", "CRMP 0.3.7", "SAMP [R]", "SAMP [A]"};

        public ObservableCollection<Visibility> UpperPanelVisibility
        {
            get { return _upperPanelVisibility; }
            set { _upperPanelVisibility = value; NotifyPropertyChanged("UpperPanelVisibility"); }
        }
        public ObservableCollection<string> ButtonText
        {
            get { return _buttonText; }
            set { _buttonText = value; NotifyPropertyChanged("ButtonText"); }
        }
        public ObservableCollection<RelayCommand> UpperButtonCommands
        {
            get { return _upperButtonCommands; }
            set { _upperButtonCommands = value; NotifyPropertyChanged("UpperButtonCommands"); }
        }

        /// <summary>
        /// The order matters: ServersList[value] throws when the list is empty or the index is past
        /// its end, and then the settings are never saved. _gameSettingsModel must already be
        /// loaded.
        /// </summary>
        public int ServerID
        {
            get => _serverID;
            set
            {
                _serverID = value; NotifyPropertyChanged("ServerID");
                _gameSettingsModel.ServerID = value;
                ServerName = ServersList[value].ServerHostname;
                GameSettingsModel.saveGameSettings(_gameSettingsModel);
            }
        }

        public ObservableCollection<ServerPlateViewModel> ServersList
        {
            get { return _serversList; }
            set
            {
                _serversList = value;
                NotifyPropertyChanged("ServersList");
            }
        }

        public Visibility NickVisibility
        {
            get => _nickVisibility;
            set
            {
                _nickVisibility = value;
                NotifyPropertyChanged("NickVisibility");
            }
        }
        public string IsNickTrueColor
        {
            get { return _isNickTrueColor; }
            set { _isNickTrueColor = value; NotifyPropertyChanged("IsNickTrueColor"); }
        }

        public Visibility AccIconVisibility
        {
            get { return _accountIconVisibility; }
            set
            {
                _accountIconVisibility = value;
                NotifyPropertyChanged("AccIconVisibility");
            }
        }

        /// <summary>
        /// A null value throws on Length. An empty value is kept in the field but is not saved or
        /// announced to the view. It only switches the UI to the nickname-error state.
        /// </summary>
        public string PlayerNickName
        {
            get { return _playerNickName; }


            set
            {
                _playerNickName = value;
                if (_playerNickName.Length > 0)
                {
                    IsNickTipShown = false;
                    IsStartButtonEnabled = true;
                    // Because && binds tighter than ||, this reads (not downloaded and path set)
                    // or gta_sa.exe missing, so a missing exe always gives eGameNotFoundError
                    // whatever the path is.
                    if ((GameSettingsModel.getGameSettings().IsGameDownloaded != true && GameSettingsModel.getGameSettings().GamePath != string.Empty || File.Exists(GameSettingsModel.getGameSettings().GamePath + "/gta_sa.exe") == false))
                    {

                        AppStatus = E_ApplicationStatus.eGameNotFoundError;
                    }
                    else if (GameSettingsModel.getGameSettings().GamePath == string.Empty)
                    {

                        AppStatus = E_ApplicationStatus.eGamePathError;
                    }
                    else
                    {
                        AppStatus = E_ApplicationStatus.eGameReadyToPlay;
                    }

                    // An underscore in the name is what switches between the name badge and the
                    // account icon.
                    if (_playerNickName.Contains("_"))
                    {
                        IsNickTrueColor = "#138808";
                        AccIconVisibility = Visibility.Hidden;
                        NickVisibility = Visibility.Visible;
                    }
                    else
                    {
                        IsNickTrueColor = "#808080";
                        AccIconVisibility = Visibility.Visible;
                        NickVisibility = Visibility.Hidden;
                    }
                    if (PlayerNickName == "")
                    {
                        PlayerNickName = "";
                    }
                    _gameSettingsModel.PlayerName = _playerNickName;
                    GameSettingsModel.saveGameSettings(_gameSettingsModel ?? throw new Exception("Ошибка геймсеттингс"));
                    // The change notice is raised only after the name has been saved.
                    NotifyPropertyChanged("PlayerNickName");
                }
                else
                {
                    IsNickTipShown = true;
                    AppStatus = E_ApplicationStatus.eGameNickname;
                    NickVisibility = Visibility.Hidden;
                    AccIconVisibility = Visibility.Visible;
                }
            }
        }
        public bool IsNickTipShown
        {
            get { return _isNickTipShown; }
            set
            {
                _isNickTipShown = value;
                NotifyPropertyChanged("IsNickTipShown");
            }
        }
        //UpperPanelNews
        private ObservableCollection<NewsViewModel> _newsList;
        private int newsIndex = 0;

        public ObservableCollection<NewsViewModel> NewsList
        {
            get { return _newsList; }
            set { _newsList = value; NotifyPropertyChanged("NewsList"); }
        }
        public RelayCommand LeftNewsButton { get; set; }
        public RelayCommand RightNewsButton { get; set; }


        private double _downloadingProgressValue;
        public double DownloadingProgressValue
        {
            get { return _downloadingProgressValue; }
            set { _downloadingProgressValue = value; NotifyPropertyChanged("DownloadingProgressValue"); }
        }
        private string _downloadingProgressPercentage = "0%";
        public string DownloadingProgressPercentage
        {
            get { return _downloadingProgressPercentage; }
            set { _downloadingProgressPercentage = value; NotifyPropertyChanged("DownloadingProgressPercentage"); }
        }
        private string _downloadingFileName = "";
        public string DownloadingFileName
        {
            get { return _downloadingFileName; }
            set { _downloadingFileName = value; NotifyPropertyChanged("DownloadingFileName"); }
        }
        private string _downloadingFileSize;
        public string DownloadingFileSize
        {
            get { return _downloadingFileSize; }
            set { _downloadingFileSize = value; NotifyPropertyChanged("DownloadingFileSize"); }
        }
        private Visibility _isTooltipVisible = Visibility.Hidden;
        public Visibility IsTooltipVisible
        {
            get { return _isTooltipVisible; }
            set { _isTooltipVisible = value; NotifyPropertyChanged("IsTooltipVisible"); }
        }
        private string _gameVersionText;
        public string GameVersionText
        {
            get { return _gameVersionText; }
            set { _gameVersionText = value; NotifyPropertyChanged("GameVersionText"); }
        }

        private string _ServerLogo;
        public string ServerLogo
        {
            get { return _ServerLogo; } set { _ServerLogo = value; NotifyPropertyChanged("ServerLogo"); }
        }
        public RelayCommand SettingsButtonCommand { get; set; }

        private string _startButtonStatus;
        public string StartButtonStatus
        {
            get { return _startButtonStatus; }
            // The stored text is upper-cased with " >" appended, so "Проверка" is shown as
            // "ПРОВЕРКА >". A null value throws.
            set { _startButtonStatus = value.ToUpper() + " >"; NotifyPropertyChanged("StartButtonStatus"); }
        }
        public RelayCommand MainButtonCommand { get; set; }

        private bool _isStartButtonEnabled = true;
        public bool IsStartButtonEnabled
        {
            get { return _isStartButtonEnabled; }
            set { _isStartButtonEnabled = value; NotifyPropertyChanged("IsStartButtonEnabled"); }
        }
        private E_ApplicationStatus _appStatus;
        /// <summary>
        /// Each status sets only some of the bound fields and the rest keep their earlier values:
        /// progress is reset only by eGameReadyToPlay and eGameNotFoundError, eEmptyServerID leaves
        /// the button text as it was, and the default case changes only the status text. No change
        /// notice is raised for AppStatus itself.
        /// </summary>
        public E_ApplicationStatus AppStatus
        {
            get { return _appStatus; }
            set
            {
                _appStatus = value;
                switch (_appStatus)
                {
                    case E_ApplicationStatus.eGameReadyToPlay:
                        StartButtonStatus = "Играть";
                        IsStartButtonEnabled = true;
                        AppStatusText = "можно играть!";
                        AppStatusColor = "#00a550";
                        DownloadingFileName = "Обновление не требуется";
                        DownloadingProgressPercentage = "100%";
                        DownloadingProgressValue = 100;
                        IsTooltipVisible = Visibility.Hidden;
                        break;
                    case E_ApplicationStatus.eGameDownloading:
                        StartButtonStatus = "Скачивание";
                        IsStartButtonEnabled = false;
                        AppStatusText = "скачивание..";
                        AppStatusColor = "#42aaff";
                        break;
                    case E_ApplicationStatus.eGameFilesChecking:
                        StartButtonStatus = "Проверка";
                        IsStartButtonEnabled = false;
                        AppStatusText = "проверка";
                        AppStatusColor = "#42aaff";
                        DownloadingFileName = "Проверка файлов игры";

                        break;
                    case E_ApplicationStatus.eGameHashChecking:
                        StartButtonStatus = "Проверка";
                        IsStartButtonEnabled = false;
                        AppStatusText = "проверка";
                        AppStatusColor = "#42aaff";
                        DownloadingFileName = "Проверка целостности сборки";
                        break;
                    case E_ApplicationStatus.eGameHashError:
                        StartButtonStatus = "Обновить";
                        IsStartButtonEnabled = true;
                        AppStatusText = "ошибка";
                        AppStatusColor = "#FF0000";
                        DownloadingFileName = "Ошибка целостности сборки, переустановите игру в настройках";
                        break;
                    case E_ApplicationStatus.eNeedUpdateGame:
                        StartButtonStatus = "Обновить";
                        IsStartButtonEnabled = true;
                        AppStatusText = "новая версия";
                        AppStatusColor = "#ED760E";
                        break;
                    case E_ApplicationStatus.eNeedGameBypass:
                        StartButtonStatus = "Обновить";
                        IsStartButtonEnabled = true;
                        AppStatusText = "bypass load";
                        AppStatusColor = "#ED760E";
                        break;
                    case E_ApplicationStatus.eGameBypassDownloading:
                        StartButtonStatus = "Ожидайте";
                        IsStartButtonEnabled = false;
                        AppStatusText = "скачивание bypass";
                        AppStatusColor = "#42aaff";
                        break;
                    case E_ApplicationStatus.eGameUpdateDownloading:
                        StartButtonStatus = "Ожидайте";
                        IsStartButtonEnabled = false;
                        AppStatusText = "скачивание..";
                        AppStatusColor = "#42aaff";
                        break;
                    case E_ApplicationStatus.eGameUnzipping:
                        StartButtonStatus = "Ожидайте";
                        IsStartButtonEnabled = false;
                        AppStatusText = "распаковка";
                        DownloadingFileName = "Не закрывайте лаунчер";
                        AppStatusColor = "#ED760E";
                        break;
                    case E_ApplicationStatus.eByPassUnzipping:
                        StartButtonStatus = "Ожидайте";
                        IsStartButtonEnabled = false;
                        AppStatusText = "распаковка";
                        DownloadingFileName = "Не закрывайте лаунчер. bypass.zip";
                        AppStatusColor = "#ED760E";
                        break;
                    case E_ApplicationStatus.eGameNickname:
                        StartButtonStatus = "Ошибка";
                        // This status also turns the nickname tip on, apart from the
                        // PlayerNickName setter.
                        IsNickTipShown = true;
                        IsStartButtonEnabled = false;
                        AppStatusText = "проверьте ник!";
                        AppStatusColor = "#FF0000";
                        break;
                    case E_ApplicationStatus.eEmptyServerID:
                        AppStatusText = "выберите сервер!";
                        IsStartButtonEnabled = true;
                        AppStatusColor = "#ff0000";
                        break;
                    case E_ApplicationStatus.eGamePathError:
                        StartButtonStatus = "Ошибка";
                        IsStartButtonEnabled = false;
                        AppStatusText = "проверьте путь!";
                        AppStatusColor = "#FF0000";
                        break;
                    case E_ApplicationStatus.eGameNotFoundError:
                        StartButtonStatus = "Скачать";
                        AppStatusText = "нет игры";
                        IsStartButtonEnabled = true;
                        AppStatusColor = "#FF0000";
                        DownloadingFileName = "Игра не найдена";
                        DownloadingProgressValue = 0;
                        break;
                    case E_ApplicationStatus.eGameBypassFilesError:
                        AppStatusText = "ошибка обхода";
                        StartButtonStatus = "Обновить";
                        IsStartButtonEnabled = true;
                        AppStatusColor = "#FF0000";
                        DownloadingFileName = "Ошибка обходных файлов";
                        break;
                    case E_ApplicationStatus.eAppError:
                        // An empty string still goes through StartButtonStatus and shows as " >".
                        StartButtonStatus = "";
                        AppStatusText = "ошибка лаунчера";
                        AppStatusColor = "#FF0000";
                        break;
                    default:
                        AppStatusText = "проверка..";
                        break;
                }
            }
        }
        private string _appStatusText;
        public string AppStatusText
        {
            get { return _appStatusText; }
            set { _appStatusText = value; NotifyPropertyChanged("AppStatusText"); }
        }
        private string _appStatusColor;
        public string AppStatusColor
        {
            get { return _appStatusColor; }
            set
            {
                _appStatusColor = value; NotifyPropertyChanged("AppStatusColor");
            }
        }
        private string _ServerName;
        public string ServerName
        {
            get { return _ServerName; }
            set { _ServerName = value; NotifyPropertyChanged("ServerName"); }
        }
        public RelayCommand CloseApp { get; set; }
        #endregion

        private long bytes_to_receive;
        /// <summary>
        /// The steps depend on their order: Instance and _launcherModel come first, the address
        /// list is defaulted before the servers are built, and initGameSettings loads
        /// _gameSettingsModel before the nickname and ServerID setters use it. Any exception stops
        /// the rest, so the commands may stay unset.
        /// </summary>
        public MainViewModel()
        {
            try
            {
                Instance = this;
                _launcherModel = LauncherModel.LauncherModelSelf;
                MainWindowViewModel.MainWindowSelf.LauncherName = _launcherModel.launcher_name;
                // A null address list throws here. An empty one gets a single local address, so
                // index 0 always exists.
                if (_launcherModel.launcher_ips.Any() != true)
                {
                    _launcherModel.launcher_ips = new string[] { "127.0.0.1:7777" };
                }
                initUserButtons();
                // launcher_game indexes this array directly, so any value outside 0 to 4 throws
                // inside the constructor.
                GameVersionText = game_versions[_launcherModel.launcher_game];
                AppStatus = initGameSettings();
                CloseApp = new RelayCommand(o =>
                {
                    GameSettingsModel.saveGameSettings(_gameSettingsModel);
                });
                // Assigning the nickname after initGameSettings replaces the status that call
                // returned whenever the saved name is non-empty, because the setter works the
                // status out again.
                PlayerNickName = _gameSettingsModel.PlayerName;
                ServerLogo = _launcherModel.launcher_logo;
                initNewsList();

                // This is not awaited; the loop that fills ServersList runs before the method's
                // first await, so the list is already filled when ServerID is set below.
                initServersList();
                // The saved server index is clamped by the number of addresses: with three it is
                // used as is, with two a saved 2 becomes 1, with one it is always 0. Any other
                // count never runs the ServerID setter here, so ServerName is set only by
                // initServersList.
                if (_launcherModel.launcher_ips.Length == 3)
                {
                    ServerID = _gameSettingsModel.ServerID;
                }
                else if (_launcherModel.launcher_ips.Length == 2)
                {
                    ServerID = Math.Min(_gameSettingsModel.ServerID, 1);
                }
                else if (_launcherModel.launcher_ips.Length == 1)
                {
                    ServerID = 0;
                }

                MainButtonCommand = new RelayCommand((o) =>
                {
                    // The settings are reloaded on every press.
                    _gameSettingsModel = GameSettingsModel.getGameSettings();
                    //пользователь не скачивал и не выбирал папку -> загрузка игры в папку с лаунчером
                    if (!File.Exists(_gameSettingsModel.GamePath + "/gta_sa.exe") || (!_gameSettingsModel.IsGameDownloaded && _gameSettingsModel.GamePath == ""))
                    {
                        try
                        {
                            var result = MessageBox.Show($"Вы уверены, что хотите установить игру в {(_gameSettingsModel.GamePath == "" ? "папку с лаунчером" : _gameSettingsModel.GamePath)} ?\nИзменить путь можно в настройках",
                               "Внимание", MessageBoxButton.YesNo);
                            if (result == MessageBoxResult.Yes)
                            {
                                if (GameSettingsModel.getGameSettings().GamePath == ""
                                   || GameSettingsModel.getGameSettings().GamePath == string.Empty)
                                {
                                    GameSettingsModel g = GameSettingsModel.getGameSettings();
                                    // BaseDirectory already ends with a separator, so the game
                                    // goes into a Game folder next to the launcher.
                                    g.GamePath = AppDomain.CurrentDomain.BaseDirectory + "Game\\";
                                    GameSettingsModel.saveGameSettings(g);
                                }
                                _gameSettingsModel = GameSettingsModel.getGameSettings();
                                if (Directory.Exists(_gameSettingsModel.GamePath) == false)
                                {
                                    Directory.CreateDirectory(_gameSettingsModel.GamePath);
                                }
                                // Not awaited: the command returns at once, and installGameAsync
                                // catches its own errors.
                                installGameAsync();
                            }
                        }
                        catch
                        {
                            AppStatus = E_ApplicationStatus.eGamePathError;
                        }
                    }
                    //пользователь ранее скачивал игру или указал путь к папке
                    else
                    {
                        if (_gameSettingsModel.GamePath != "")
                        {
                            // Runs on the thread pool. startGame is called even when IsFilesValid
                            // throws; what blocks the launch is AppStatus being eGameHashError,
                            // which every game type checks. The bool IsFilesValid returns is not
                            // used.
                            Task.Run(async () =>
                            {
                                if (_launcherModel.launcher_game_protect == false)
                                {
                                    startGame((E_GameType)_launcherModel.launcher_game);
                                }
                                else
                                {
                                    try
                                    {
                                        await IsFilesValid();
                                    }
                                    catch (Exception ex)
                                    {
                                        showError(ErrorCodes.E_GAME_FILES + ex.Message);
                                        AppStatus = E_ApplicationStatus.eGameHashError;
                                    }
                                    startGame((E_GameType)_launcherModel.launcher_game);
                                }
                            });
                        }
                        else
                        {
                            AppStatus = E_ApplicationStatus.eGamePathError;
                        }
                    }
                });
                SettingsButtonCommand = new RelayCommand((o) =>
                {
                    SettingsWindowView settingsWindow = new SettingsWindowView();
                    settingsWindow.Owner = MainWindow.Instance;
                    addEffect(MainWindow.Instance);
                    settingsWindow.ShowDialog();
                    clearEffect(MainWindow.Instance);
                    // Only these four busy states are left untouched; any other status, other
                    // download states included, is worked out again after the dialog closes.
                    if (AppStatus != E_ApplicationStatus.eGameDownloading && AppStatus != E_ApplicationStatus.eGameHashChecking
                        && AppStatus != E_ApplicationStatus.eGameUnzipping && AppStatus != E_ApplicationStatus.eByPassUnzipping)
                    {
                        AppStatus = initGameSettings();
                    }
                });
            }
            catch (Exception e)
            {
                showError(e.Message);
            }

        }
        /// <summary>
        /// Slot 0 of UpperPanelVisibility is the whole panel and slots 1 to 5 are single buttons.
        /// With two named buttons it becomes Visible, Visible, Visible, Hidden, Hidden, Hidden.
        /// </summary>
        private void initUserButtons()
        {
            UpperPanelVisibility = new ObservableCollection<Visibility>();
            ButtonText = new ObservableCollection<string>();
            UpperButtonCommands = new ObservableCollection<RelayCommand>();
            Logger.WriteLog("Динамические кнопки", "initUserButtons");
            UpperPanelVisibility.Add(Visibility.Visible);
            // On this early return only slot 0 exists.
            if (_launcherModel.launcher_buttons == null || _launcherModel.launcher_buttons.Values.Count == 0)
            {
                UpperPanelVisibility[0] = Visibility.Hidden;
                return;
            }
            else
            {
                foreach (var button in _launcherModel.launcher_buttons)
                {
                    // Buttons with an empty or null name are skipped, which keeps ButtonText and
                    // UpperButtonCommands the same length.
                    if (button.Key != "" && button.Key != null)
                    {
                        ButtonText.Add(button.Key);
                        UpperButtonCommands.Add(new RelayCommand(o =>
                        {
                            if (button.Value != "")
                            {
                                if (button.Value.StartsWith("https") || button.Value.StartsWith("http"))
                                {
                                    System.Diagnostics.Process.Start(button.Value);
                                }
                                else
                                {
                                    System.Diagnostics.Process.Start("https://" + button.Value);
                                }
                            }
                        }));

                    }

                }

            }
            // Only the first five buttons get a visible slot. Buttons past five are still added to
            // ButtonText.
            for (int x = 1; x < 6; x++)
            {
                // The panel is hidden when every button was skipped for having no name.
                if (ButtonText.Count == 0)
                {
                    UpperPanelVisibility[0] = Visibility.Hidden;
                }
                if (x <= ButtonText.Count)
                {
                    UpperPanelVisibility.Add(Visibility.Visible);
                }
                else
                {
                    UpperPanelVisibility.Add(Visibility.Hidden);
                }
            }
            Logger.WriteLog("Инициализация кнопок успешна", "initUserButtons");
        }
        /// <summary>
        /// Download type 0 fetches files one by one from the hash list; any other value fetches one
        /// archive and unpacks it. Errors end in eGameNotFoundError.
        /// </summary>
        public async Task installGameAsync()
        {

            Logger.WriteLog("Установка игры", "game_installing");
            DownloadingFileName = "Проверка файлов";
            _gameSettingsModel = GameSettingsModel.getGameSettings();
            DownloaderNew downloader = new DownloaderNew();
            downloader.ProgressChanged += D_ProgressChanged;
            Logger.WriteLog("Установка игры завершена", "game_installing");
            try
            {
                if (_launcherModel.launcher_download_type == 0)
                {
                    FilesValidator validator = new FilesValidator();
                    Dictionary<string, string> filesHashes = validator.GetFilesDictionary(_launcherModel.launcher_game_hashurl);
                    // With protection on, only the files named by CheckModificatedFiles, one per
                    // line, are downloaded; without it, every file in the hash list is.
                    if (_launcherModel.launcher_game_protect == true)
                    {
                        AppStatus = E_ApplicationStatus.eGameHashChecking;
                        string result = await Task.Run(() => validator.CheckModificatedFiles(filesHashes));
                        AppStatus = E_ApplicationStatus.eGameDownloading;
                        await downloader.DownloadFilesAsync(_launcherModel.launcher_gameurl, _gameSettingsModel.GamePath, result.Split('\n'));
                    }



                    else
                    {
                        AppStatus = E_ApplicationStatus.eGameDownloading;
                        await downloader.DownloadFilesAsync(_launcherModel.launcher_gameurl, _gameSettingsModel.GamePath, filesHashes);
                    }
                    DownloadingFileName = "Процесс окончен";
                    AppStatus = E_ApplicationStatus.eGameReadyToPlay;

                    _gameSettingsModel.IsGameDownloaded = true;
                    GameSettingsModel.saveGameSettings(_gameSettingsModel);
                    AppStatus = E_ApplicationStatus.eGameReadyToPlay;

                }
                else
                {
                    AppStatus = E_ApplicationStatus.eGameDownloading;
                    await downloader.DownloadZipFileAsync(_launcherModel.launcher_gameurl, _gameSettingsModel.GamePath);
                    AppStatus = E_ApplicationStatus.eGameUnzipping;

                    try
                    {
                        await Task.Run(async () =>
                        {
                            Logger.WriteLog("Загрузка игры завершена, начинаем распаковку", "download_completed");
                            await unzipGameFiles("game.zip");
                            // The archive is deleted and IsGameDownloaded saved only after a
                            // successful unpack.
                            File.Delete(_gameSettingsModel.GamePath + "/game.zip");
                            _gameSettingsModel.IsGameDownloaded = true;
                            GameSettingsModel.saveGameSettings(_gameSettingsModel);
                            if (_launcherModel.launcher_game == (int)E_GameType.eGTARmr || _launcherModel.launcher_game == (int)E_GameType.eGTAAz)
                            {
                                Logger.WriteLog("Проверка типа игры(rmr||az)", "game_type_checking");
                                AppStatus = E_ApplicationStatus.eGameReadyToPlay;

                            }
                            else
                            {
                                AppStatus = E_ApplicationStatus.eGameReadyToPlay;
                            }

                        });
                    }
                    catch
                    {
                        showError(ErrorCodes.E_GAME_ARCHIVE);
                        AppStatus = E_ApplicationStatus.eGameNotFoundError;
                    }
                }
            }
            catch (Exception ex)
            {
                showError(ErrorCodes.E_GAME_FILES + ex.Message);
                AppStatus = E_ApplicationStatus.eGameNotFoundError;
            }
        }

        /// <summary>
        /// The tooltip shown here is hidden again only when the status becomes eGameReadyToPlay.
        /// </summary>
        private void D_ProgressChanged(object sender, launcher.Core.Events.DownloadProgressChangedEventArgs e)
        {
            DownloadingFileName = e.FileName;
            DownloadingProgressPercentage = $"{e.ProgressPercentage}%";
            DownloadingProgressValue = e.ProgressPercentage;
            DownloadingFileSize = $"{e.RecivedWeight} МБ из {e.TotalFileWeight} МБ";
            IsTooltipVisible = Visibility.Visible;
        }

        /// <summary>
        /// Sizes use integer division, so 157286400 bytes shows as 150 and anything under 1048576
        /// bytes shows as 0.
        /// </summary>
        private void Game_ProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {

            DownloadingFileName = "Скачивается: gta_sa.zip";
            DownloadingProgressPercentage = $"{e.ProgressPercentage}%";
            DownloadingProgressValue = e.ProgressPercentage;
            DownloadingFileSize = $"{e.BytesReceived / 1024 / 1024} Мб из {e.TotalBytesToReceive / 1024 / 1024} Мб";
            IsTooltipVisible = Visibility.Visible;
            bytes_to_receive = e.TotalBytesToReceive;
        }

        /// <summary>
        /// The download's Error and Cancelled are not checked. The task is not awaited, so this
        /// catch sees only errors thrown while starting it.
        /// </summary>
        private void Game_DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            DownloadingFileName = "Файл: gta_sa.zip скачан";
            AppStatus = E_ApplicationStatus.eGameUnzipping;

            try
            {
                Task.Run(async () =>
                {
                    Logger.WriteLog("Загрузка игры завершена, начинаем распаковку", "download_completed");
                    await unzipGameFiles("game.zip");
                    File.Delete(_gameSettingsModel.GamePath + "/game.zip");
                    _gameSettingsModel.IsGameDownloaded = true;
                    GameSettingsModel.saveGameSettings(_gameSettingsModel);

                    //bypass
                    if (_launcherModel.launcher_game == (int)E_GameType.eGTARmr || _launcherModel.launcher_game == (int)E_GameType.eGTAAz)
                    {
                        Logger.WriteLog("Проверка типа игры(rmr||az)", "game_type_checking");
                        // Both bypass files must be present for this game type to be ready.
                        if (isFileExists(_gameSettingsModel.GamePath, "starter.exe") == false || isFileExists(_gameSettingsModel.GamePath, "mz_samp.dll") == false)
                        {
                            AppStatus = E_ApplicationStatus.eGameBypassFilesError;
                        }
                        else
                        {
                            AppStatus = E_ApplicationStatus.eGameReadyToPlay;
                        }

                    }
                    else
                    {
                        AppStatus = E_ApplicationStatus.eGameReadyToPlay;
                    }

                });
            }
            catch
            {
                showError(ErrorCodes.E_GAME_ARCHIVE);
            }



        }

        private async Task unzipGameFiles(string filename)
        {
            try
            {
                // Both files are removed before any archive is unpacked, game.zip included, so a
                // stale copy never survives when the archive lacks them. File.Delete on a missing
                // file is not an error.
                File.Delete(_gameSettingsModel.GamePath + "/mz_samp.dll");
                File.Delete(_gameSettingsModel.GamePath + "/starter.exe");
                await Task.Run(() =>
                {
                    Logger.WriteLog("Стартовала распаковка файлов", "unzipGameFiles");
                    using (ZipArchive archive = ZipFile.OpenRead(_gameSettingsModel.GamePath + "/" + filename))
                    {
                        // The trailing separator keeps the prefix test below from accepting a
                        // sibling folder whose name merely starts with the game folder's name.
                        string root = Path.GetFullPath(_gameSettingsModel.GamePath + "/");
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            // An entry such as "../x.dll" resolves above root, fails the test and
                            // aborts the whole unpack with the entry name as the message. Files
                            // extracted before it stay on disk.
                            string target = Path.GetFullPath(root + entry.FullName);
                            if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                                throw new IOException(entry.FullName);
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            // Entries with an empty Name are folder entries, so for them only the
                            // folder is created.
                            if (entry.Name != "")
                                entry.ExtractToFile(target, true);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                if (!File.Exists(_gameSettingsModel.GamePath + "/" + filename))
                {
                    showError(ErrorCodes.E_GAME_FILES + ex.Message);
                }
                else
                {
                    showError(ErrorCodes.E_UNZIP_CRASH);
                }
                Logger.WriteLog("Ошибка распаковки", "files_unzip");
                throw;
            }

        }

        /// <summary>
        /// Blurs the main window while a modal dialog is open; clearEffect removes it afterwards.
        /// </summary>
        private void addEffect(MainWindow win)
        {
            BlurEffect blurEffect = new BlurEffect();
            blurEffect.Radius = 4;
            win.Effect = blurEffect;
        }
        private void clearEffect(MainWindow win)
        {
            win.Effect = null;
        }

        /// <summary>
        /// The news arrays are read in parallel by index, so the URL, title and text arrays must be
        /// at least as long as the image array. An empty image skips the item.
        /// </summary>
        private void initNewsList()
        {
            NewsList = new ObservableCollection<NewsViewModel>();
            for (int i = 0; i < _launcherModel.launcher_news_images.Length; i++)
            {
                if (_launcherModel.launcher_news_images[i] != "")
                {
                    NewsViewModel newsItem = new NewsViewModel();

                    newsItem.NewsURL = _launcherModel.launcher_news_urls[i];
                    newsItem.NewsTitle = _launcherModel.launcher_news_titles[i];
                    newsItem.NewsBody = _launcherModel.launcher_news_texts[i];
                    newsItem.NewsImage = _launcherModel.launcher_news_images[i];
                    // An empty URL collapses the details button.
                    newsItem.AboutButtonVisibility = newsItem.NewsURL != "" ? Visibility.Visible : Visibility.Collapsed;
                    NewsList.Add(newsItem);
                }
            }

        }

        /// <summary>
        /// Every address must be "host:port" with a port from 0 to 65535. A bad entry throws, which
        /// stops the loop, so only the plates before it are kept and each plate's ServerID still
        /// equals its position in the list.
        /// </summary>
        private async Task initServersList()
        {
            Logger.WriteLog("Инициализация игровых серверов", "initServersList");
            try
            {
                ServersList = new ObservableCollection<ServerPlateViewModel>();
                for (int i = 0; i < _launcherModel.launcher_ips.Length; i++)
                {
                    if (_launcherModel.launcher_ips[i] != null || _launcherModel.launcher_ips.Length != 0)
                    {

                        ServerPlateViewModel serverItem = new ServerPlateViewModel(_launcherModel.launcher_ips[i].Split(':')[0],
                                                                Convert.ToUInt16(_launcherModel.launcher_ips[i].Split(':')[1]))
                        {
                            ServerLogoText = (_launcherModel.launcher_logo == null ||
                                              _launcherModel.launcher_logo == string.Empty ||
                                              _launcherModel.launcher_logo.Length <= 0)
                                             ? "/assets/icon.ico"
                                             : _launcherModel.launcher_logo,
                            ServerID = i
                        };
                        ServersList.Add(serverItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("init error", ex.Message);
            }
            // By the time the delay ends, the constructor has already assigned ServerID. The name
            // comes from ServerID, while the highlight comes from the saved settings index.
            try
            {
                await Task.Delay(500);
                ServerName = ServersList[ServerID].ServerHostname;
                ServersList[_gameSettingsModel.ServerID].ChoosedServerColor = "#ffffff";
            }
            catch
            {
                ServersList[0].ChoosedServerColor = "#ffffff";
            }

        }

        /// <summary>
        /// Checks run in order and the first failure wins: empty path, then empty nickname, then a
        /// missing exe or IsGameDownloaded false. This also replaces _gameSettingsModel with
        /// freshly loaded settings.
        /// </summary>
        private E_ApplicationStatus initGameSettings()
        {
            _gameSettingsModel = GameSettingsModel.getGameSettings();
            Logger.WriteLog("Инициализация игровых настроек", "game_settings_init");
            if (_gameSettingsModel.GamePath == "" || _gameSettingsModel.GamePath == string.Empty)
            {

                return E_ApplicationStatus.eGamePathError;
            }
            if (_gameSettingsModel.PlayerName == "")
            {
                return E_ApplicationStatus.eGameNickname;
            }
            if (File.Exists(_gameSettingsModel.GamePath + "/gta_sa.exe") == false || _gameSettingsModel.IsGameDownloaded == false)
            {
                return E_ApplicationStatus.eGameNotFoundError;
            }

            return E_ApplicationStatus.eGameReadyToPlay;
        }

        private bool isFileExists(string path, string filename)
        {
            if (File.Exists(path + "/" + filename))
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// DownloadFileAsync returns before the file arrives, and the handlers are attached right
        /// after it. The client is disposed in the completion handler.
        /// </summary>
        private void downloadBypassFiles()
        {
            Logger.WriteLog("Скачивание файла bypass.zip", "bypass_down");
            WebClient bypassClient = new WebClient();
            bypassClient.DownloadFileAsync(new Uri(_launcherModel.launcher_url_bypass), _gameSettingsModel.GamePath + "/bypass.zip");
            bypassClient.DownloadFileCompleted += Bypass_DownloadCompleted;
            bypassClient.DownloadProgressChanged += Bypass_ProgressChanged;
        }
        private void Bypass_ProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {

            DownloadingFileName = "Скачивается: bypass.zip";
            DownloadingProgressPercentage = $"{e.ProgressPercentage}%";
            DownloadingProgressValue = e.ProgressPercentage;
            DownloadingFileSize = $"{e.BytesReceived / 1024 / 1024} Мб из {e.TotalBytesToReceive / 1024 / 1024} Мб";
        }
        /// <summary>
        /// An error or a cancel stops here before any unpack. BypassVersion is saved only after a
        /// successful unpack, which is what the version compare in eGTAAz relies on.
        /// </summary>
        private async void Bypass_DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            if (e.Error != null || e.Cancelled)
            {
                AppStatus = E_ApplicationStatus.eGameBypassFilesError;
                showError(ErrorCodes.E_GAME_FILES + "bypass.zip");
                return;
            }
            DownloadingFileName = "Файл: bypass.zip скачан";
            AppStatus = E_ApplicationStatus.eByPassUnzipping;
            try
            {
                // Awaited, so the catch below does see failures from unpacking and from starting
                // the game.
                await Task.Run(async () =>
                {
                    Logger.WriteLog("Распаковка bypass", "bypass_unzip");
                    await unzipGameFiles("bypass.zip");
                    File.Delete(_gameSettingsModel.GamePath + "/bypass.zip");
                    AppStatus = E_ApplicationStatus.eGameReadyToPlay;
                    Logger.WriteLog("Распаковка завершена", "bypass_ready");
                    _gameSettingsModel.BypassVersion = _launcherModel.launcher_version_bypass;
                    GameSettingsModel.saveGameSettings(_gameSettingsModel);
                    startGame((E_GameType)_launcherModel.launcher_game);
                });
            }

            catch
            {
                showError(ErrorCodes.E_BYPASS_UNZIP);
                AppStatus = E_ApplicationStatus.eGameBypassFilesError;
                Logger.WriteLog($"[Error]:{ErrorCodes.E_BYPASS_UNZIP}", "bypass_unzip");
            }
        }

        /// <summary>
        /// Dispatcher.Invoke creates the window on the UI thread; a caller on a background thread
        /// waits here until the window is closed.
        /// </summary>
        private void showError(string error)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                CustomErrorsWindow custom = new CustomErrorsWindow(error);
                custom.Owner = MainWindow.Instance;
                custom.ShowDialog();
            });
        }


        #region ENTER GAME SECTOR
        /// <summary>
        /// Before a launch this reloads the settings, needs a nickname, and splits
        /// launcher_ips[ServerID] into host and port. ServerID indexes launcher_ips directly, so it
        /// has to stay in line with the plate order.
        /// </summary>
        private async void startGame(E_GameType gameType)
        {

            _gameSettingsModel = GameSettingsModel.getGameSettings();
            var userIP = "";
            UInt16 userPort = 0;
            Logger.WriteLog($"Попытка запуска игры:{gameType}", "try_start_game");
            if (PlayerNickName == "")
            {
                AppStatus = E_ApplicationStatus.eGameNickname;
                return;
            }
            else
            {
                try
                {
                    userIP = _launcherModel.launcher_ips[ServerID].Split(':')[0];
                    userPort = UInt16.Parse(_launcherModel.launcher_ips[ServerID].Split(':')[1]);
                    Logger.WriteLog("Парсинг IP адреса", "start_ip");
                }
                catch
                {
                    showError(ErrorCodes.E_SERVER_IP);
                    Logger.WriteLog($"{ErrorCodes.E_SERVER_IP}", "ip_parsing");
                    return;
                }


            }

            // Every branch writes its registry values before it starts the process. For the
            // eGTA_SA branch the arguments come out as "host:port -nName".
            switch (gameType)
            {
                case E_GameType.eGTA_SA:
                    if (File.Exists(_gameSettingsModel.GamePath + "/gta_sa.exe") == true)
                    {
                        if (AppStatus == E_ApplicationStatus.eGameHashError)
                        {
                            Logger.WriteLog($"Ошибка запуска игры:{gameType}", "gta_sa_hash");
                            break;
                        }
                        try
                        {
                            Registry.SetValue(@"HKEY_CURRENT_USER\Software\SAMP", "gta_sa_exe", _gameSettingsModel.GamePath + "\\gta_sa.exe");

                            System.Diagnostics.Process.Start(_gameSettingsModel.GamePath + "\\samp.exe ", userIP + ":" + userPort + " -n" + PlayerNickName);
                            Logger.WriteLog($"Игра успешно запущена:{gameType}", "gta_sa_start");
                        }
                        catch
                        {
                            showError(ErrorCodes.E_GAME_TYPE + "gtasa");
                            Logger.WriteLog($"[Error] {ErrorCodes.E_GAME_TYPE} gta_sa", "gta_sa");

                        }


                    }
                    else
                    {
                        AppStatus = E_ApplicationStatus.eNeedUpdateGame;
                    }
                    break;
                // Unlike the other branches, this one makes no file-exists check, so a missing
                // executable shows up only through the catch.
                case E_GameType.eGTA_CRe:
                    if (AppStatus == E_ApplicationStatus.eGameHashError)
                    {
                        Logger.WriteLog($"Ошибка запуска игры:{gameType}", "gta_cre_hash");
                        break;
                    }
                    try
                    {
                        Registry.SetValue(@"HKEY_CURRENT_USER\Software\www.gtasrv.ru\CR-MP\GenerationC", "player_name", PlayerNickName);
                        System.Diagnostics.Process.Start(_gameSettingsModel.GamePath + "/multiplayer_c/multiplayer_browser_cr.exe", userIP + ":" + userPort);
                        Logger.WriteLog($"Игра запущена:{gameType}", "gta_cr_start");
                    }
                    catch
                    {
                        showError(ErrorCodes.E_GAME_TYPE + "gtacre");
                        Logger.WriteLog($"[Error] {ErrorCodes.E_GAME_TYPE} gta_cr", "gta_cr");
                    }


                    break;

                case E_GameType.eGTA_CR7:
                    if (AppStatus == E_ApplicationStatus.eGameHashError)
                    {
                        Logger.WriteLog($"Ошибка запуска игры:{gameType}", "gta_cr7_hash");
                        break;
                    }
                    try
                    {
                        Registry.SetValue(@"HKEY_CURRENT_USER\Software\www.sampsrv.ru\CR-MP 0.3.7", "multiplayer_exe", _gameSettingsModel.GamePath + "\\multiplayer_z\\grand_theft_auto_san_andreas.dll");
                        Registry.SetValue(@"HKEY_CURRENT_USER\Software\www.sampsrv.ru\CR-MP 0.3.7", "player_name", PlayerNickName);
                        System.Diagnostics.Process.Start(_gameSettingsModel.GamePath + "/multiplayer_z/multiplayer_browser_cr.exe", userIP + ":" + userPort);
                        Logger.WriteLog($"Игра запущена:{gameType}", "gta_cr7_start");
                    }
                    catch
                    {
                        showError(ErrorCodes.E_GAME_TYPE + "gtacr7");
                        Logger.WriteLog("[error] gta_cr7.exe", "gta_cr7");
                    }
                    break;

                // All three files are needed to launch; the " -g 1" argument is what marks this
                // type, while eGTAAz passes " -g 2".
                case E_GameType.eGTARmr:
                    if (isFileExists(_gameSettingsModel.GamePath, "gta_sa.exe") == true && isFileExists(_gameSettingsModel.GamePath, "mz_samp.dll") == true && isFileExists(_gameSettingsModel.GamePath, "starter.exe") == true)
                    {
                        if (AppStatus == E_ApplicationStatus.eGameHashError)
                        {
                            Logger.WriteLog($"Ошибка запуска игры:{gameType}", "gta_rmr_hash");
                            break;
                        }
                        AppStatus = E_ApplicationStatus.eGameReadyToPlay;
                        try
                        {
                            Registry.SetValue(@"HKEY_CURRENT_USER\Software\SAMP", "gta_sa_exe", _gameSettingsModel.GamePath + "\\starter.exe");
                            System.Diagnostics.Process.Start(_gameSettingsModel.GamePath + "\\starter.exe", " -n " + PlayerNickName + " -h " + userIP + " -p " + userPort + " -g 1");
                            Logger.WriteLog($"Игра запущена:{gameType}", "gta_rmr_start");
                        }
                        catch
                        {
                            showError(ErrorCodes.E_GAME_TYPE + "gtarmr");
                        }


                    }
                    else if (isFileExists(_gameSettingsModel.GamePath, "gta_sa.exe") == false)
                    {
                        AppStatus = E_ApplicationStatus.eNeedUpdateGame;
                        _gameSettingsModel.IsGameDownloaded = false;
                        GameSettingsModel.saveGameSettings(_gameSettingsModel);
                        Logger.WriteLog("[Warning] Отсутствует: gta_sa.exe", "gta_sa");
                    }

                    else if (isFileExists(_gameSettingsModel.GamePath, "mz_samp.dll") == false || isFileExists(_gameSettingsModel.GamePath, "starter.exe") == false)
                    //bypass не найден, скачиваем bypass.zip перезаписывая файлы
                    {
                        AppStatus = E_ApplicationStatus.eGameBypassFilesError;
                        File.Delete(_gameSettingsModel.GamePath + "/starter.exe");
                        File.Delete(_gameSettingsModel.GamePath + "/mz_samp.dll");
                        downloadBypassFiles();
                    }
                    break;

                case E_GameType.eGTAAz:
                    if (isFileExists(_gameSettingsModel.GamePath, "gta_sa.exe") == true && isFileExists(_gameSettingsModel.GamePath, "mz_samp.dll") == true && isFileExists(_gameSettingsModel.GamePath, "starter.exe") == true)
                    {

                        if (AppStatus == E_ApplicationStatus.eGameHashError)
                        {
                            Logger.WriteLog($"Ошибка запуска игры:{gameType}", "gta_az_hash");
                            break;
                        }

                        try
                        {


                            // A null BypassVersion throws here and ends up in the catch's message
                            // box. A version mismatch forces the bypass to be downloaded again
                            // before any launch.
                            if (_gameSettingsModel.BypassVersion.Equals(_launcherModel.launcher_version_bypass) == false)
                            {
                                AppStatus = E_ApplicationStatus.eGameBypassFilesError;
                                File.Delete(_gameSettingsModel.GamePath + "/starter.exe");
                                File.Delete(_gameSettingsModel.GamePath + "/mz_samp.dll");
                                downloadBypassFiles();
                                // This break leaves the switch from inside the try, so the launch
                                // below is skipped.
                                break;
                            }
                            Registry.SetValue(@"HKEY_CURRENT_USER\Software\SAMP", "gta_sa_exe", _gameSettingsModel.GamePath + "\\starter.exe");
                            System.Diagnostics.Process.Start(_gameSettingsModel.GamePath + "\\starter.exe", " -n " + PlayerNickName + " -h " + userIP + " -p " + userPort + " -g 2");
                            Logger.WriteLog($"Игра запущена:{gameType}", "gta_az_start");
                        }

                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.ToString());
                            Logger.WriteLog("Ошибка " + ErrorCodes.E_GAME_TYPE, "gta_az");
                        }


                    }
                    else if (isFileExists(_gameSettingsModel.GamePath, "gta_sa.exe") == false)
                    {
                        AppStatus = E_ApplicationStatus.eNeedUpdateGame;
                        _gameSettingsModel.IsGameDownloaded = false;
                        GameSettingsModel.saveGameSettings(_gameSettingsModel);
                        Logger.WriteLog("[Warning] Отсутствует: gta_sa.exe", "gta_sa");
                    }
                    else if (isFileExists(_gameSettingsModel.GamePath, "mz_samp.dll") == false || isFileExists(_gameSettingsModel.GamePath, "starter.exe") == false)
                    //bypass не найден, скачиваем bypass.zip перезаписывая файлы
                    {
                        AppStatus = E_ApplicationStatus.eGameBypassFilesError;
                        File.Delete(_gameSettingsModel.GamePath + "/starter.exe");
                        File.Delete(_gameSettingsModel.GamePath + "/mz_samp.dll");
                        downloadBypassFiles();
                    }
                    break;


                default:
                    AppStatus = E_ApplicationStatus.eAppError;
                    break;
            }


        }
        /// <summary>
        /// A null result means no file needs repair. Otherwise only the listed files are fetched
        /// again (download type 0) or the whole archive is, and the result is true only if the
        /// status ends up as eGameReadyToPlay.
        /// </summary>
        public async Task<bool> IsFilesValid()
        {
            AppStatus = E_ApplicationStatus.eGameHashChecking;

            FilesValidator validator = new FilesValidator();
            Dictionary<string, string> filesHashes = validator.GetFilesDictionary(_launcherModel.launcher_game_hashurl);

            string result = await Task.Run(() => validator.CheckModificatedFiles(filesHashes));
            if (result != null)
            {
                AppStatus = E_ApplicationStatus.eGameHashError;
                DownloaderNew downloader = new DownloaderNew();

                downloader.ProgressChanged += D_ProgressChanged;
                if (_launcherModel.launcher_download_type == 0)
                {
                    AppStatus = E_ApplicationStatus.eGameDownloading;
                    await downloader.DownloadFilesAsync(_launcherModel.launcher_gameurl, _gameSettingsModel.GamePath,
                    result.Split('\n'));
                    DownloadingFileName = "Процесс окончен";
                    AppStatus = E_ApplicationStatus.eGameReadyToPlay;
                    _gameSettingsModel.IsGameDownloaded = true;
                    GameSettingsModel.saveGameSettings(_gameSettingsModel);
                    AppStatus = E_ApplicationStatus.eGameReadyToPlay;
                }
                else
                {
                    AppStatus = E_ApplicationStatus.eGameDownloading;
                    await downloader.DownloadZipFileAsync(_launcherModel.launcher_gameurl, _gameSettingsModel.GamePath);
                    AppStatus = E_ApplicationStatus.eGameUnzipping;

                    try
                    {
                        await Task.Run(async () =>
                        {
                            Logger.WriteLog("Загрузка игры завершена, начинаем распаковку", "download_completed");
                            await unzipGameFiles("game.zip");
                            File.Delete(_gameSettingsModel.GamePath + "/game.zip");
                            _gameSettingsModel.IsGameDownloaded = true;
                            GameSettingsModel.saveGameSettings(_gameSettingsModel);
                            if (_launcherModel.launcher_game == (int)E_GameType.eGTARmr || _launcherModel.launcher_game == (int)E_GameType.eGTAAz)
                            {
                                Logger.WriteLog("Проверка типа игры(rmr||az)", "game_type_checking");
                                AppStatus = E_ApplicationStatus.eGameReadyToPlay;

                            }
                            else
                            {
                                AppStatus = E_ApplicationStatus.eGameReadyToPlay;
                            }

                        });
                    }
                    catch
                    {
                        showError(ErrorCodes.E_GAME_ARCHIVE);
                        AppStatus = E_ApplicationStatus.eGameHashError;
                    }
                }
                return AppStatus == E_ApplicationStatus.eGameReadyToPlay;
            }
            else
            {
                AppStatus = E_ApplicationStatus.eGameReadyToPlay;
                return true;
            }



        }
        #endregion
    }
}
