/*
 * Each construction overwrites the static Instance and binds a new SettingsViewModel at once, not
 * on load.
 */
using launcher.MVVM.ViewModel;
using System.Windows;

namespace launcher.MVVM.View
{
    partial class SettingsWindowView : Window
    {
        public static SettingsWindowView Instance;

        public SettingsWindowView()
        {
            InitializeComponent();
            Instance = this;
            DataContext = new SettingsViewModel();
        }
    }
}
