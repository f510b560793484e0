/*
 * Base for view models; NotifyPropertyChanged raises PropertyChanged for the given name, and does
 * nothing when no handler is attached.
 */
using System.ComponentModel;

namespace launcher.Core
{
    class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
