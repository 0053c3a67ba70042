using System.Windows;

namespace FileShuffler
{
    /// <summary>The program: App.xaml opens MainWindow, which drives the rule engine.</summary>
    public partial class App : Application
    {
    }
}
