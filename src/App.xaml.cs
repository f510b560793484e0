using System.Windows;

namespace launcher
{
    partial class App : Application
    {
    }
}
