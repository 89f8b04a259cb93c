/*
 * Runs the setup program as a WPF application on an STA thread, with MainWindow as its window.
 */
namespace WebServiceSetup
{
    using System;
    using System.Windows;

    /// <summary>Startar installationsprogrammet med MainWindow.</summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App().Run(new MainWindow());
        }
    }
}
