/*
 * Entry point of the tool. It sets up WinForms and hooks both the UI-thread and the app-domain
 * unhandled-exception events to log the error and show ExceptionForm. If the process is not
 * running as administrator, it relaunches its own executable with the runas verb and exits.
 * Otherwise it runs POSInitialization, which performs the start-up checks and shows the main form.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using EVMETOR.Core;
using EVMETOR.Middleware;


namespace EVMETOR.PGDataTool
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Thread.CurrentThread.Name = "PgTool";
            // The domain handler covers exceptions from any thread, and ThreadException covers
            // those raised in the WinForms message loop.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);


            if (!new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.WorkingDirectory = Environment.CurrentDirectory;
                startInfo.FileName = Application.ExecutablePath;
                // The runas verb only takes effect through the shell, which is why UseShellExecute
                // is true above.
                startInfo.Verb = "runas";
                try
                {
                    Process.Start(startInfo);
                }
                catch
                {
                    // Process.Start throws if the elevated launch fails, for example when the UAC
                    // prompt is declined, and then Main returns without starting anything.
                    return;
                }
                // The non-elevated instance ends once the elevated copy has been started.
                Environment.Exit(0);
            }
            else
            {
                IInitialization initial = new POSInitialization();
                initial.Initialize();
            }
        }

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                Exception ex = e.Exception;
                Logger.Error(ex, true);
                EVMETOR.Middleware.Utils.ExceptionForm frm = new EVMETOR.Middleware.Utils.ExceptionForm(ex.Message, ex);
                // Any error while logging or showing the form is swallowed by the empty catch, so
                // the handler itself never throws.
                frm.ShowDialog();
            }
            catch { }

        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception ex = e.ExceptionObject as Exception;
                Logger.Error(ex, true);
                EVMETOR.Middleware.Utils.ExceptionForm frm = new EVMETOR.Middleware.Utils.ExceptionForm(ex.Message, ex);
                frm.ShowDialog();
            }
            catch (Exception)
            {
            }
        }
    }
}
