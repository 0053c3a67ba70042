// Stand-in for the native host program that loads the plug-in: a short example that does the host's
// part. It creates the plug-in's BrarenixLoader over a settings store file, calls Initialized(), then
// either raises one action event from the command line and prints what the plug-in hands back, or
// opens one of the windows the host opens itself.
//
//   Host.exe <store.ini> <ACTION_TYPE> [in-data ...]
//   Host.exe <store.ini> --open CreateSwatchDialog <queue name> <hot folder>
//   Host.exe <store.ini> --open SystemSpot
//   Host.exe <store.ini> --open RegistrationForm <form type> <endpoint>     (WPF: Windows only)
using System;
using System.Collections.Specialized;
using System.IO;
using ClrInterface;

namespace Host
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Host.exe <store.ini> <ACTION_TYPE> [in-data ...] | --open <window> [arguments ...]");
                return 2;
            }

            var loader = new DraneVel.BrarenixLoader { m_iniPath = Path.GetFullPath(args[0]) };
            loader.Initialized();

            if (args[1] == "--open" && args.Length > 2)
                return Open(args[2], args) ? 0 : 2;

            ClrActionEvent.ActionType type;
            if (!Enum.TryParse(args[1], out type))
            {
                Console.WriteLine("unknown action type " + args[1]);
                return 2;
            }

            var inData = new StringCollection();
            for (int i = 2; i < args.Length; i++)
                inData.Add(args[i]);
            var evt = new ClrActionEvent(type, inData);
            evt.m_onSuccess = () => Console.WriteLine("success");
            evt.m_onError = () => Console.WriteLine("error");
            evt.m_processEvent = (request, info, buffer, capacity) => Console.WriteLine("request: " + request + " " + info);

            bool handled;
            try
            {
                handled = loader.Event(evt);
            }
            catch (FileNotFoundException ex) when (ex.Message.Contains("PresentationFramework"))
            {
                Console.WriteLine("Event needs WPF, which only Windows has.");
                return 1;
            }

            Console.WriteLine("handled: " + handled);
            if (evt.GetOutData() != null)
                foreach (string line in evt.GetOutData())
                    Console.WriteLine(line);
            return handled ? 0 : 1;
        }

        private static bool Open(string window, string[] args)
        {
            switch (window)
            {
                case "CreateSwatchDialog":
                    var swatch = new Brarenix.DraneVel.Forms.CreateSwatchDialog();
                    if (args.Length > 4)
                    {
                        swatch.m_szQName = args[3];
                        swatch.m_szQueueName = args[3];
                        swatch.m_szHotFolder = args[4];
                    }
                    swatch.ShowDialog();
                    return true;
                case "SystemSpot":
                    new Brarenix.DraneVel.Forms.SystemSpot().ShowDialog();
                    return true;
                case "RegistrationForm":
                    OpenRegistration(args.Length > 3 ? args[3] : "", args.Length > 4 ? args[4] : "");
                    return true;
            }
            Console.WriteLine("unknown window " + window);
            return false;
        }

        // Kept apart: under Mono a method that names a WPF type fails as a whole.
        private static void OpenRegistration(string formType, string endpoint)
        {
            var type = new Brarenix.DraneVel.Registration.RegistrationType { Type = formType };
            new Brarenix.DraneVel.Registration.RegistrationForm(type, endpoint).ShowDialog();
        }
    }
}
