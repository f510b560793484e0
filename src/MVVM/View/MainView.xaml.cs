/*
 * Its exit button runs the MainViewModel's CloseApp command and then shuts the application down;
 * the DataContext must be a MainViewModel.
 */
using launcher.MVVM.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace launcher.MVVM.View
{
    partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }

        private void exitButton_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as MainViewModel).CloseApp.Execute(null);
            Application.Current.Shutdown();
        }
    }
}
