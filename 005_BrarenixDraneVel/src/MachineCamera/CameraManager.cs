/*
 * Routes action events to camera routines: the first input string names the command, the second
 * goes to the matching Run method, and its single result string becomes the event's output. A
 * lazily created singleton exposes the handler.
 */
using ClrInterface;
using System;
using System.Collections.Specialized;
using Brarenix.DraneVel;

namespace Brarenix.DraneVel.MachineCamera
{
    public class CameraManager
    {
        public static string url = "";
        public static string domain = "";
        public static string msn = "";


        /// <summary>
        /// Lazy builds the instance on the first read of Instance, and its default mode creates
        /// only one even under concurrent access.
        /// </summary>
        private static readonly Lazy<CameraManager> lazyInstance = new Lazy<CameraManager>(
           () => new CameraManager());

        public static CameraManager Instance
        {
            get { return lazyInstance.Value; }
        }

        /// <summary>
        /// Returns true only when a known command ran and set output. Empty input, a null or empty
        /// command, or an unknown command returns false and leaves the output unset.
        /// </summary>
        public bool ProcessEvent(ClrInterface.ClrActionEvent evt, ClrInterface.IBrarenixPersistentStore store, ClrInterface.IBrarenixGenericCallback genericCallback)
        {
            StringCollection inData = evt.GetInData();

            if (inData.Count > 0)
            {
                if (string.IsNullOrEmpty(inData[0])) { return false; }
                StringCollection outData = new StringCollection();

                switch (inData[0])
                {
                    case "StartCameraSelect":
                        // Both commands need a second input entry; if only the command is present,
                        // the StringCollection indexer throws instead of returning false.
                        string cameraselect = CameraSelect.Run(inData[1]);
                        StringCollection s = new StringCollection();
                        s.Add(cameraselect);
                        evt.SetOutData(s);
                        return true;
                    case "AlignmentCamera":
                        string alignmentResult = AlignmentCamera.Run(inData[1]);
                        StringCollection m = new StringCollection();
                        m.Add(alignmentResult);
                        evt.SetOutData(m);
                        return true;
                    default:
                        break;
                }
            }

            return false;
        }

    }
}
