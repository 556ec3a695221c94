/*
 * Starts the WinForms app with MainForm and shows errors that reach the top level in a message
 * box. UI-thread exceptions go to Application_ThreadException, which reports them and lets the app
 * go on, and exceptions on other threads go to CurrentDomain_UnhandledException. Anything that
 * escapes Application.Run is reported in Main's catch, which then ends the process.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ObnoNor
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                // CatchException sends UI-thread exceptions to the ThreadException event instead
                // of ending the app; it must be set before the first window is created, so it
                // comes before Run.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += ((object sender, ThreadExceptionEventArgs e) => Application_ThreadException(sender, e));
                // Covers exceptions on threads other than the UI thread; the runtime still ends
                // the process once this handler returns.
                AppDomain.CurrentDomain.UnhandledException += ((object sender, UnhandledExceptionEventArgs e) => CurrentDomain_UnhandledException(sender, e));
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Run blocks until MainForm closes, and an exception that escapes it lands in the
                // catch below.
                Application.Run(new MainForm());
            }
            catch (Exception ex)
            {
                string text = string.Empty;
                string banner = string.Concat("************** " + "Exception Text" + " **************" + Environment.NewLine, DateTime.Now.ToString(), Environment.NewLine);
                if (ex != null)
                {
                    text = string.Format(string.Concat(banner, "Source Site: {0}" + Environment.NewLine + "Error Message: {1}" + Environment.NewLine + "{2}"), ex.GetType().Name, ex.Message, ex.StackTrace);
                }
                else
                {
                    text = string.Format("An error occured: {0}", ex);
                }

                MessageBox.Show(text, "Unknown Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // Exits with the current Environment.ExitCode, which stays 0 unless code sets it.
                Environment.Exit(Environment.ExitCode);
            }
        }


        /// <summary>
        /// 处理应用程序线程异常。
        /// </summary>
        private static void Application_ThreadException(object sender, object e)
        {
            string str = "";
            string text = string.Concat("************** " + "Exception Text" + " **************" + Environment.NewLine, DateTime.Now.ToString(), Environment.NewLine);
            Exception ex = ((ThreadExceptionEventArgs)e).Exception;
            if (ex == null)
            {
                str = string.Format("An error occured: {0}", e);
            }
            else
            {
                str = string.Format(string.Concat(text, "Source Site: {0}" + Environment.NewLine + "Error Message: {1}" + Environment.NewLine + "{2}"), ex.GetType().Name, ex.Message, ex.StackTrace);
            }
            // Returning lets the message loop carry on, so the app keeps running after the box is
            // dismissed.
            MessageBox.Show(str, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// 处理应用程序域中未捕获的异常。
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, object e)
        {
            string str = "";
            // The thrown object need not be an Exception; as then yields null, and the else branch
            // formats the event args instead.
            Exception ex = ((UnhandledExceptionEventArgs)e).ExceptionObject as Exception;
            string text = string.Concat("************** " + "Exception Text" + " **************" + Environment.NewLine, DateTime.Now.ToString(), Environment.NewLine);
            if (ex != null)
            {
                str = string.Format(string.Concat(text, "Error Message: {0}" + Environment.NewLine + "{1}"), ex.Message, ex.StackTrace);
            }
            else
            {
                str = string.Format("Fatal Non-UI Error:" + Environment.NewLine + "Non-UI error occured in AppDomain: {0}", e);
            }
            MessageBox.Show(str, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
    }
}
