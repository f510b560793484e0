/*
 * Window that shows the given error text and closes when its OK button is clicked.
 */
using System.Windows;

namespace launcher.MVVM.View
{
    partial class CustomErrorsWindow : Window
    {
        public CustomErrorsWindow(string error)
        {
            InitializeComponent();
            errorText.Text = error;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
