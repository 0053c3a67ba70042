using System.Windows;

namespace FileShuffler
{
    /// <summary>The program: it opens MainWindow, which drives the rule engine.</summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
