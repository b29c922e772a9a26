using System.Windows;

namespace WpfOrderAgent
{
    /// <summary>
    /// Interaction logic for App.xaml: the start opens MainWindow (StartupUri).
    /// </summary>
    public partial class App : Application
    {
    }
}
