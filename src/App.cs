/*
 * Runs the Tests rule checks first, then either prints success and exits for "--self-test" or
 * opens MainWindow with Windows Forms.
 */
using System;

namespace SentForth
{
    public static class App
    {
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                Tests.Run();
                if (args.Length > 0 && args[0] == "--self-test")
                {
                    Console.WriteLine("All Sent Forth rule checks passed.");
                    return;
                }
                // These two settings must come before any window is created, so they precede
                // Application.Run.
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                System.Windows.Forms.Application.Run(new MainWindow());
            }
            catch (Exception ex)
            {
                // Any argument sends the failure to stderr, otherwise a message box shows it;
                // either way the exit code becomes 1.
                if (args.Length > 0) Console.Error.WriteLine(ex);
                else System.Windows.Forms.MessageBox.Show(ex.ToString(), "Sent Forth startup error");
                Environment.ExitCode = 1;
            }
        }
    }
}
