using System;
using System.Windows.Forms;

namespace ViewerHost
{
    /// <summary>
    /// Does the camera web page's part: hosts one Viewer and drives it through its public members.
    /// Usage: ViewerHost protocol host port sessionID, e.g. ViewerHost http 127.0.0.1 8080 S1
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: ViewerHost <http|https> <host> <port> <sessionID>");
                return;
            }
            Application.EnableVisualStyles();
            HostForm form = new HostForm();
            form.Show();
            form.Start(args[0], args[1], args[2], args[3]);
            Application.Run(form);
        }
    }
}
