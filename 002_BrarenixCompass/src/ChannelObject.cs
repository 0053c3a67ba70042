using System;
using System.IO.Compression;
using System.Media;
using Microsoft.Win32;

namespace Brarenix.Compass {
    /// <summary>
    /// Channel object which is remoted and call application to process command line.     
    /// </summary>
    public class ChannelObject : System.MarshalByRefObject {
        /// <summary>
        /// This is called by remoting client to process command line on application. 
        /// </summary>
        /// <param name="args"></param>
        public void ProcessCommandArgs(String[] args) {
            // Remote calls can arrive before the main window exists; those command lines are
            // dropped.
            if (MainWindow.AppWindown != null)
                MainWindow.AppWindown.DoWork(args);
         }
    }
}
