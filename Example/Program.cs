using System;
using System.IO;
using System.Windows.Forms;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// Opens the configuration given as the first argument, or config.xml beside the program.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml")));
        }
    }
}
