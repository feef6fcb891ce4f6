/*
 * Starts the Windows Forms application and shows a FinacleImport form, handing it the first
 * command-line argument when one is given and ignoring any further arguments.
 */
using System;
using System.Windows.Forms;

namespace SampleForBulkImport
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[]Args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (Args != null && Args.Length > 0)
            {
                Application.Run(new FinacleImport(Args[0]));
            }
            else
                Application.Run(new FinacleImport());
                
        }
    }
}
