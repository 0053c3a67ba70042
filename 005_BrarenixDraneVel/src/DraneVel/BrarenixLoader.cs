/*
 * Connects the host to the remote-queue, colour and window helpers. Initialized registers the
 * loader as the localizer and loads the remote-queue list singleton. Event handles only action
 * events and sends each action type either to inline code or to a helper elsewhere. The inline
 * cases read strings from the event's input data and work on that shared list. Query cases answer
 * with a one-element string collection passed to SetOutData. Event returns false only for events
 * it does not handle, so the caller can tell handled from ignored events.
 */
using System;

namespace DraneVel
{
    public class BrarenixLoader : ClrInterface.BrarenixLoaderBase
    {
        public BrarenixLoader()
        {
        }

        /// <summary>
        /// The list is loaded with the loader itself passed in, as every Save below does after a
        /// change.
        /// </summary>
        public override void Initialized()
        {
            Brarenix.DraneVel.Common.LocalizationManager.Instance.Localizer = this;

            Brarenix.DraneVel.RemoteCommunications.RemoteVPMList.Instance.Load(this);
        }


        /// <summary>
        /// Returns true for every inline case, even when the input was empty and nothing happened;
        /// delegated cases return the helper's own result.
        /// </summary>
        public override bool Event(ClrInterface.ClrEvent evt)
        {
            if (evt is ClrInterface.ClrActionEvent)
            {
                ClrInterface.ClrActionEvent actionEvent = (evt as ClrInterface.ClrActionEvent);

                ClrInterface.ClrActionEvent.ActionType actionType = actionEvent.GetActionType();
                switch (actionType)
                {
                    case ClrInterface.ClrActionEvent.ActionType.ADDREMOTEVPM:
                        // Expects at least three entries: a string, then two entries that
                        // Convert.ToBoolean must accept as "True" or "False" in any case; fewer
                        // entries or other text makes the calls below throw.
                        System.Collections.Specialized.StringCollection inData = actionEvent.GetInData();

                        string showRemoteBrowse;
                        // A preference that is missing, or whose text is not "true" or "false",
                        // leaves addPublished false through the TryParse fallback below.
                        this.Read("Preferences", "ShowRemoteBrowseButton", out showRemoteBrowse);

                        bool addPublished;
                        if (!bool.TryParse(showRemoteBrowse, out addPublished))
                        {
                            addPublished = false;
                        }

                        Brarenix.DraneVel.RemoteCommunications.RemoteVPMList.Instance.DiscoverNewVPMs(inData[0], System.Convert.ToBoolean(inData[1]), System.Convert.ToBoolean(inData[2]), addPublished);

                        // Saves straight after discovery so the new entries are stored before the
                        // handler returns.
                        Brarenix.DraneVel.RemoteCommunications.RemoteVPMList.Instance.Save(this);

                        return true;
                    case ClrInterface.ClrActionEvent.ActionType.SENDTOREMOTE:
                        return Brarenix.DraneVel.RemoteCommunications.NetSpoolerHelper.PrepareAndSendJob(actionEvent);
                    case ClrInterface.ClrActionEvent.ActionType.QUEUECOMBOITEMS:
                        return Brarenix.DraneVel.RemoteCommunications.RemoteVPMList.Instance.GetListOfQueueDisplayNames(actionEvent);
                    case ClrInterface.ClrActionEvent.ActionType.REMOVEREMOTEVPM:
                        System.Collections.Specialized.StringCollection inData2 = actionEvent.GetInData();

                        // With empty input nothing is removed and the list is not saved.
                        if (inData2.Count > 0)
                        {
                            Brarenix.DraneVel.RemoteCommunications.RemoteVPMList.Instance.RemoveVPMFromList(inData2[0]);
                            Brarenix.DraneVel.RemoteCommunications.RemoteVPMList.Instance.Save(this);
                        }

                        return true;
                    case ClrInterface.ClrActionEvent.ActionType.SETBRARENIXID:
                        System.Collections.Specialized.StringCollection inData3 = actionEvent.GetInData();

                        if (inData3.Count > 0)
                        {
                            // The first entry must be in a format the Guid constructor accepts, or
                            // a FormatException escapes this handler.
                            Brarenix.DraneVel.RemoteCommunications.RemoteVPMList.Instance.MachineID = new Guid(inData3[0]);
                        }

                        return true;
                    case ClrInterface.ClrActionEvent.ActionType.ISLOCALQUEUE:
                        System.Collections.Specialized.StringCollection nameColl = actionEvent.GetInData();
                        Brarenix.DraneVel.RemoteCommunications.IRemoteVPMInfo vpm;
                        string queueName;

                        // The && stops the lookup when there is no input. If there is no input or
                        // the name does not resolve, no output is set and the caller gets true
                        // with no answer.
                        if (nameColl.Count > 0 && Brarenix.DraneVel.RemoteCommunications.RemoteVPMList.Instance.GetVPMAndQueueFromDisplayName(nameColl[0], out vpm, out queueName, false))
                        {
                            System.Collections.Specialized.StringCollection outString = new System.Collections.Specialized.StringCollection();

                            if (vpm.IsLocal)
                            {
                                outString.Add("true");
                            }
                            else
                            {
                                outString.Add("false");
                            }

                            actionEvent.SetOutData(outString);
                        }

                        return true;
                    case ClrInterface.ClrActionEvent.ActionType.COGNEXTEST:
                        {
                            System.Collections.Specialized.StringCollection lstData = actionEvent.GetInData();

                            // Two entries are read: the path and the spooler id.
                            if (lstData.Count > 1)
                            {
                                string cognexVPMPath = lstData[0];
                                string spoolerID = lstData[1];
                                // ShowDialog blocks this handler until the form closes; only then
                                // is m_ReturnString copied out as the single output entry.
                                Cognex.DataMan.SDK.MainForm cognexForm = new Cognex.DataMan.SDK.MainForm(cognexVPMPath, spoolerID);
                                cognexForm.ShowDialog();
                                System.Collections.Specialized.StringCollection cmds = new System.Collections.Specialized.StringCollection();
                                cmds.Add(cognexForm.m_ReturnString);
                                actionEvent.SetOutData(cmds);
                            }

                            return true;
                        }
                    case ClrInterface.ClrActionEvent.ActionType.ISLOCALVPMCONNECTED:
                        {
                            System.Collections.Specialized.StringCollection lstData = new System.Collections.Specialized.StringCollection();

                            // Answers "true" or "false" as text, since the event carries only
                            // strings.
                            if (Brarenix.DraneVel.RemoteCommunications.RemoteVPMList.Instance.IsLocalVPMConnected())
                            {
                                lstData.Add("true");
                            }
                            else
                                lstData.Add("false");

                            actionEvent.SetOutData(lstData);

                            return true;
                        }
                    case ClrInterface.ClrActionEvent.ActionType.INTERROGATE_PAGE_SIZE_REMOTE:
                        return Brarenix.DraneVel.RemoteCommunications.NetSpoolerHelper.InterrogatePageSize(actionEvent);

                    case ClrInterface.ClrActionEvent.ActionType.INFO_SCREEN:
                        return Brarenix.DraneVel.UI.InfoScreen.ShowInfoScreen(actionEvent, this);

                    case ClrInterface.ClrActionEvent.ActionType.SHOW_BACKGROUND_CONTROL:
                        return Brarenix.DraneVel.UI.WorkspaceBackgroundWindow.ShowWindow(actionEvent, this);

                    case ClrInterface.ClrActionEvent.ActionType.SHOW_THEME_CONTROL:
                        return Brarenix.DraneVel.UI.WorkspaceThemeWindow.ShowWindow(actionEvent, this);

                    case ClrInterface.ClrActionEvent.ActionType.KITCUT:
                        return Brarenix.DraneVel.OEM.KitCutWindow.DoAction(actionEvent);

                    case ClrInterface.ClrActionEvent.ActionType.HTML_TO_PDF:
                        return Brarenix.DraneVel.Common.HtmlToPdfConverter.ProcessEvent(actionEvent);

                    case ClrInterface.ClrActionEvent.ActionType.CALTAFEN:
                        return Brarenix.DraneVel.CaltaFen.CaltaFenManager.Instance.ProcessEvent(actionEvent, this, this);
                    case ClrInterface.ClrActionEvent.ActionType.MACHINE_VIEW:
                        return Brarenix.DraneVel.MachineCamera.CameraManager.Instance.ProcessEvent(actionEvent, this, this);

                    case ClrInterface.ClrActionEvent.ActionType.PRECUT_WINDOW:
                        return Brarenix.DraneVel.PreCutWindow.ShowWindow(actionEvent);
                    case ClrInterface.ClrActionEvent.ActionType.WORK_ORDER:
                        return Brarenix.DraneVel.WorkOrders.WorkOrderGenerator.CreateWorkOrder(actionEvent);
                    case ClrInterface.ClrActionEvent.ActionType.UPLOAD_FILE:
                        return Brarenix.DraneVel.Utilities.WebHelper.UploadFile(actionEvent);

                    case ClrInterface.ClrActionEvent.ActionType.LOAD_CXF_FILE_COLORS:
                        return Brarenix.DraneVel.CxFColors.CxFLoader.LoadFile(actionEvent);
                }
            }

            // Reached for events that are not action events and for action types with no case
            // above.
            return false;
        }


    } // BrarenixLoader
}
