/*
 * Backs a news card: the text, image and link properties are set from outside and raise change
 * notifications for binding, and AboutNewsCommand opens NewsURL through the shell.
 */
using launcher.Core;
using System;
using System.Linq;
using System.Windows;

namespace launcher.MVVM.ViewModel
{
    class NewsViewModel : ObservableObject
    {
        private string _newsTitle;
        private string _newsBody;
        private string _newsImage;
        private string _newsURL;
        public string NewsTitle { get { return _newsTitle; } set { _newsTitle = value; NotifyPropertyChanged("NewsTitle"); } }
        public string NewsBody { get { return _newsBody; } set { _newsBody = value; NotifyPropertyChanged("NewsBody"); } }
        public string NewsImage { get { return _newsImage; } set { _newsImage = value; NotifyPropertyChanged("NewsImage"); } }
        public string NewsURL { get { return _newsURL; } set { _newsURL = value; NotifyPropertyChanged("NewsURL"); } }
        private Visibility _AboutButtonVisibility;
        public Visibility AboutButtonVisibility { get { return _AboutButtonVisibility; } set { _AboutButtonVisibility = value; NotifyPropertyChanged("AboutButtonVisibility"); } }

        public RelayCommand AboutNewsCommand { get; set; }
        public NewsViewModel()
        {
            AboutNewsCommand = new RelayCommand(o =>
            {
                if(NewsURL.Contains("http"))
                    System.Diagnostics.Process.Start(NewsURL);
                else
                    System.Diagnostics.Process.Start("https://" + NewsURL);
            });
        }
    }
}
