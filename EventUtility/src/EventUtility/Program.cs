using System;
using System.Windows.Forms;
using DxPlay;

namespace EventUtility
{
    static class Program
    {
        /// <summary>
        /// Start: EventUtility PROTOCOL ADDRESS PORT SESSIONID (the storage device)
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            // With fewer than four arguments the window never opens; extra arguments are ignored.
            // Values are passed on as strings, unchecked.
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: EventUtility <http|https> <host> <port> <sessionID>");
                return;
            }
            StorageSetting storageSetting = new StorageSetting();
            storageSetting.HTTPType = args[0];
            storageSetting.IP = args[1];
            storageSetting.HTTPPort = args[2];
            storageSetting.SessionID = args[3];

            // The log file is set up before the form, which logs its failures through DebugLog.
            DebugLog.generateLogFile();
            Application.EnableVisualStyles();
            Application.Run(new MainForm(storageSetting));
        }
    }
}
