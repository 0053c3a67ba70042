using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows;

namespace Brarenix.Compass {
    /// <summary>
    /// Single instance: the first copy serves ChannelObject on an IPC channel and shows MainWindow;
    /// a later copy hands its command line to the first one through ChannelObject and exits.
    /// </summary>
    public partial class App : Application {
        const string ChannelName = "Brarenix.Compass";
        const string ObjectUri = "ChannelObject";

        // Held for the life of the first copy, so later copies see it taken.
        static Mutex instanceMutex;

        protected override void OnStartup(StartupEventArgs e) {
            base.OnStartup(e);
            bool firstCopy;
            instanceMutex = new Mutex(true, ChannelName, out firstCopy);

            if (!firstCopy) {
                ChannelServices.RegisterChannel(new IpcClientChannel(), false);
                ChannelObject first = (ChannelObject)Activator.GetObject(typeof(ChannelObject), "ipc://" + ChannelName + "/" + ObjectUri);
                first.ProcessCommandArgs(e.Args);
                Shutdown();
                return;
            }

            Logger.InitDB();
            ChannelServices.RegisterChannel(new IpcServerChannel(ChannelName), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ChannelObject), ObjectUri, WellKnownObjectMode.Singleton);

            Compass.MainWindow window = new Compass.MainWindow();
            window.Show();
            // DoWork runs off the UI thread here too, as it does for remote calls.
            ThreadPool.QueueUserWorkItem(state => window.DoWork(e.Args));
        }
    }
}
