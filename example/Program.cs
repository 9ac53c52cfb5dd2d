using System;
using System.Windows.Forms;

namespace Example
{
    /// <summary>
    /// Example.exe URL CHANNEL_ISE_ID: a CCU control on the unit's URL and one switch bound to a channel.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm(args.Length > 0 ? args[0] : "", args.Length > 1 ? int.Parse(args[1]) : 0));
        }
    }
}
