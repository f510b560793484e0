/*
 * Stores itself in the static Instance and creates its MainWindowViewModel DataContext only after
 * the window has loaded.
 */
using launcher.MVVM.ViewModel;
using System.Windows;

namespace launcher.MVVM.View
{
    partial class MainWindow : Window
    {
        public static MainWindow Instance;

        public MainWindow()
        {
            InitializeComponent();
            Instance = this;
            Loaded += (s, e) => DataContext = new MainWindowViewModel();
        }
    }
}
