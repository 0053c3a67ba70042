using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;

namespace Brarenix.Compass {
    /// <summary>
    /// Runs the command lines of this copy and of later copies (see App and ChannelObject), one
    /// switch a job:
    ///   -user product version language msn cd_serial printers cutters
    ///   -log msn cd_serial type objectID product language data days
    ///   -download server folder msn file...
    ///   -ask url resultFile
    ///   -report file
    /// </summary>
    public partial class MainWindow : Window {
        public static MainWindow AppWindown;

        public MainWindow() {
            InitializeComponent();
            AppWindown = this;
        }

        /// <summary>
        /// Called off the UI thread, so windows are opened through the Dispatcher.
        /// </summary>
        public void DoWork(string[] args) {
            if (args.Length == 0)
                return;
            try {
                switch (args[0]) {
                    case "-user":
                        Logger.AddUser(args[1], args[2], args[3], args[4], args[5], args[6], args[7]);
                        break;
                    case "-log":
                        Logger.AddLog(args[1], args[2], args[3], args[4], args[5], args[6], args[7], int.Parse(args[8]));
                        break;
                    case "-download":
                        PleaseWaitWindow wait = null;
                        Dispatcher.Invoke(() => { wait = new PleaseWaitWindow(); wait.Show(); });
                        string error = new Downloader().DownloadZips(args[1], args.Skip(4).ToList(), args[2], args[3]);
                        Dispatcher.Invoke(() => wait.Close());
                        if (error != "")
                            Console.WriteLine(error);
                        break;
                    case "-ask":
                        Dispatcher.Invoke(() => new QuestionWindow(args[1], args[2]).ShowDialog());
                        break;
                    case "-report":
                        List<LogGroup> logs = Logger.GetAllLogs().GroupBy(l => l.Msn)
                                                    .Select(g => new LogGroup { Msn = g.Key, Logs = g.ToList() }).ToList();
                        File.WriteAllText(args[1], new JavaScriptSerializer().Serialize(new { Users = Logger.GetAllUsers(), Logs = logs }));
                        Logger.UsersReported();
                        Logger.DeleteAllLogs();
                        break;
                }
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
