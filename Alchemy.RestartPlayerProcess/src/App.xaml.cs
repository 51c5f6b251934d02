/*
 * Configures log4net from the application config at startup, then restarts the program whose path
 * is passed as the first command-line argument.
 */
using System.Linq;
using System.Windows;
using log4net.Config;

namespace Alchemy.RestartPlayerProcess
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Overrides of Application
        protected override void OnStartup(StartupEventArgs e)
        {
            XmlConfigurator.Configure();
            // Without arguments nothing is restarted.
            if (e.Args.Any())
            {
                PlayerRestart.RestartProcess(e.Args[0]);
            }
        }
        #endregion
    }
}
