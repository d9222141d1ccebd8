using System.Windows;

namespace JalsaNia
{
    /// <summary>
    /// The start: keeps the first command-line argument for the windows, then SplashWindow opens,
    /// checks the files and opens the main window when it closes.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string argument = e.Args.Length > 0 ? e.Args[0] : null;
            // A file to add to the list, unless it is "/StartMinimized".
            Properties["ArgumentsName"] = argument;
            // Kept as given: the tray's double-click compares it with the literal "/StartMinimized"
            // by reference, so it restores the window instead of minimizing it again.
            Properties["Arguments"] = argument;
        }
    }
}
