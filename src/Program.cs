using System;
using System.Windows.Forms;

static class Program
{
    /// <summary>
    /// Starts the main window.
    /// </summary>
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        Application.Run(new MainForm());
    }
}
