/*
 * Root view model for the main window: it publishes itself through the static MainWindowSelf and
 * starts on the updater screen, which later replaces CurrentView with the main screen once the
 * version check passes.
 */
using launcher.Core;
using launcher.Core.Enums;
using launcher.Core.Logger;
using System.Windows;

namespace launcher.MVVM.ViewModel
{
    class MainWindowViewModel : ObservableObject
    {
        private object _currentView;
        public object CurrentView { get { return _currentView; } set { _currentView = value; NotifyPropertyChanged("CurrentView"); } }
        public static MainWindowViewModel MainWindowSelf;
        public MainWindowViewModel()
        {
            MainWindowSelf = this;
            this.CurrentView = new UpdaterViewModel();
        }

        private string _launcherName;
        public string LauncherName { get { return _launcherName; } set { _launcherName = value; NotifyPropertyChanged("LauncherName"); } }

        public UpdaterViewModel UpdaterVM { get; set; }

    }
    
}
