/*
 * On application exit, recursively deletes the temporary folder at AppConfig.tempPath with all its
 * contents.
 */
using System.IO;
using System.Windows;

namespace StoreScanConfigurator
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            // Checked first because Directory.Delete throws when the folder does not exist.
            if (Directory.Exists(AppConfig.tempPath))
            { Directory.Delete(AppConfig.tempPath, true); }
        }
    }
}
