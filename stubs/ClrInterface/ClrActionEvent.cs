// Stand-in for the native host's interop assembly (ClrInterface): a user action the host hands to the
// plug-in. The host fills the type and the in-data and sets the callbacks; the plug-in reads the
// in-data, hands results back with SetOutData and may call the host back through the delegates.
using System.Collections.Specialized;
using System.Text;

namespace ClrInterface
{
    public class ClrActionEvent : ClrEvent
    {
        public enum ActionType
        {
            ADDREMOTEVPM,
            SENDTOREMOTE,
            QUEUECOMBOITEMS,
            REMOVEREMOTEVPM,
            SETBRARENIXID,
            ISLOCALQUEUE,
            COGNEXTEST,
            ISLOCALVPMCONNECTED,
            INTERROGATE_PAGE_SIZE_REMOTE,
            INFO_SCREEN,
            SHOW_BACKGROUND_CONTROL,
            SHOW_THEME_CONTROL,
            KITCUT,
            HTML_TO_PDF,
            CALTAFEN,
            MACHINE_VIEW,
            PRECUT_WINDOW,
            WORK_ORDER,
            UPLOAD_FILE,
            LOAD_CXF_FILE_COLORS
        }

        public delegate void ResultCallback();

        // The host answers a request: it may fill buffer (of the given capacity) with its reply.
        public delegate void ProcessEventCallback(string request, string info, StringBuilder buffer, int capacity);

        public ResultCallback m_onSuccess;
        public ResultCallback m_onError;
        public ProcessEventCallback m_processEvent;

        private readonly ActionType m_actionType;
        private readonly StringCollection m_inData;
        private StringCollection m_outData;

        public ClrActionEvent(ActionType actionType, StringCollection inData)
        {
            m_actionType = actionType;
            m_inData = inData ?? new StringCollection();
        }

        public ActionType GetActionType()
        {
            return m_actionType;
        }

        public StringCollection GetInData()
        {
            return m_inData;
        }

        public void SetOutData(StringCollection outData)
        {
            m_outData = outData;
        }

        // The host's side: what the plug-in handed back, or null when it set nothing.
        public StringCollection GetOutData()
        {
            return m_outData;
        }
    }
}
