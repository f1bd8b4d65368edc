/*
 * Sends exceptions left unhandled on the UI dispatcher to WebServices, and stores the command-line
 * arguments as the "Args" resource at startup.
 */
using SharpF2.Services;
using System.Windows;
using System.Windows.Threading;

namespace SharpF2
{
    public partial class App
    {
        private static void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            WebServices.Instance.ReportException(e.Exception);
            // Marking the exception handled keeps the application running instead of ending it.
            e.Handled = true;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Current.DispatcherUnhandledException += AppDispatcherUnhandledException;
            Resources["Args"] = e.Args;
        }
    }
}
