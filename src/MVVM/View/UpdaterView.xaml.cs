/*
 * User control whose code only loads its XAML layout.
 */
using System.Windows.Controls;

namespace launcher.MVVM.View
{
    partial class UpdaterView : UserControl
    {
        public UpdaterView()
        {
            InitializeComponent();
        }
    }
}
