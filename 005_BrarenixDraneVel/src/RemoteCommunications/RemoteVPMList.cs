/*
 * Holds the process-wide set of known remote VPMs, keyed by address, and maps the "queue - VPM
 * name" strings shown to users back to a VPM and a queue. Entries come from the selector dialog in
 * DiscoverNewVPMs or from the persistent store in Load, and Save writes them back in the layout
 * Load reads. The dictionary is concurrent because Load fills it from parallel worker threads
 * while other methods may enumerate it. Lookups by display name go through
 * GetQueueNameFromDisplayName, which tries to match each entry's " - " + VPMName suffix in turn.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ClrInterface;
using Brarenix.DraneVel.Common;
using System.Collections.Specialized;
using PSQueueNet.RemoteCommunication;

namespace Brarenix.DraneVel.RemoteCommunications
{
    /// <summary>
    /// Keeps a list of the remote VPMs
    /// </summary>
    internal class RemoteVPMList
    {
        /// <summary>
        /// Keyed by the VPM's address, so adding a VPM whose address is already present replaces
        /// the earlier entry.
        /// </summary>
        private ConcurrentDictionary<Uri, IRemoteVPMInfo> vpmList = new ConcurrentDictionary<Uri, IRemoteVPMInfo>();

        /// <summary>
        /// The singleton
        /// </summary>
        private static readonly Lazy<RemoteVPMList> lazyInstance = new Lazy<RemoteVPMList>(() => new RemoteVPMList());

        /// <summary>
        /// The singleton instance
        /// </summary>
        public static RemoteVPMList Instance
        {
            get
            {
                // Lazy<T> creates the instance once, on first access, even when several threads
                // ask for it at the same time.
                return RemoteVPMList.lazyInstance.Value;
            }
        }

        /// <summary>
        /// The header used by the persistent store to store information about the remote VPMs
        /// </summary>
        private static readonly string REMOTE_HEADER = "Remote VPMS";

        /// <summary>
        /// Gets or sets the machine ID.
        /// </summary>
        public Guid MachineID { get; set; }

        /// <summary>
        /// Discovers the new VPMs.
        /// </summary>
        /// <param name="parentWnd">The parent window of the dialog to be displayed.</param>
        /// <param name="cutDevices">Show the cut devices in the list.</param>
        /// <param name="printDevices">Show the printer devices in the list.</param>
        /// <param name="allowBrowse">Allow browsing using the mex endpoints</param>
        public void DiscoverNewVPMs(string parentWnd, bool cutDevices, bool printDevices, bool allowBrowse)
        {
            // The selector is shown as a modal dialog owned by the window passed in parentWnd.
            RemoteVPMSelector selector = new RemoteVPMSelector();

            BrarenixInteropHelper.SetParent(parentWnd, selector, null);
            // Product directions
            selector.DisplayCutDevices = cutDevices;
            selector.DisplayPrintDevices = printDevices;

            if (allowBrowse == false)
                selector.BrowseButton.Visibility = System.Windows.Visibility.Hidden;

            // Add the existing VPM list
            foreach (KeyValuePair<Uri, IRemoteVPMInfo> item in this.vpmList)
            {
                selector.ExistingList.Add(item.Value);
            }

            // Show Selector
            bool? result = selector.ShowDialog();

            // Only an OK result changes the list. Each selected VPM is added, or replaces the
            // entry at its address, and nothing is removed here.
            if (result.HasValue && (result.Value == true))
            {
                // Go through discovered list, and select them
                foreach (var newvpm in selector.SelectedList)
                {
                    if (newvpm != null)
                        this.vpmList[newvpm.Address] = newvpm;
                }
            }
        }

        /// <summary>
        /// Saves this instance of the vpm list.
        /// </summary>
        public void Save(IBrarenixPersistentStore store)
        {
            // Keys run from VPM1 to VPMn. The count is written last, and Load reads only up to
            // that count, so VPM keys left over from a longer earlier list are never read.
            int index = 0;
            foreach (KeyValuePair<Uri, IRemoteVPMInfo> item in this.vpmList)
            {
                // Save the info
                index += 1;
                store.Write(REMOTE_HEADER, "VPM" + index, item.Key.ToString());
                // Each VPM's details go in their own section, named by the header plus "-" plus
                // the address string, and Load builds the same name.
                string section = REMOTE_HEADER + "-" + item.Key.ToString();
                store.Write(section, "IsLocal", item.Value.IsLocal.ToString());
                store.Write(section, "Name", item.Value.VPMName);
                // The full type name is stored so Load can recreate the right IRemoteVPMInfo
                // class.
                store.Write(section, "type", item.Value.GetType().ToString());
            }
            store.Write(REMOTE_HEADER, "Number of Remote", index.ToString());
        }

        /// <summary>
        /// Loads this instance of the vpm list.
        /// </summary>
        public async void Load(IBrarenixPersistentStore store)
        {
            // The method is async void: the list is cleared at once but refilled on a background
            // task after Load has returned, so callers may see an empty or partly filled list for
            // a while.
            this.vpmList.Clear();

            string numString;
            if (store.Read(REMOTE_HEADER, "Number of Remote", out numString) == false)
                return;

            int number = 0;
            // A missing, non-numeric or non-positive count leaves the list empty.
            if (int.TryParse(numString, out number) == false)
                return;

            if (number < 1)
                return;

            // The query is lazy, so the store reads for each VPM key happen on the worker threads
            // when ForAll enumerates it.
            var URIs = Enumerable.Range(1, number).Select((i) =>
            {
                string uri;
                store.Read(REMOTE_HEADER, "VPM" + i, out uri);
                return uri;
            });


            await Task.Factory.StartNew(() =>
            {
                RemoteVPMCommunicator communicator = new RemoteVPMCommunicator();
                // Entries load in parallel, each one possibly waiting on a network query, and each
                // writes into the concurrent dictionary.
                URIs.AsParallel().ForAll((uri) =>
                    {
                        // Any failure for one entry is swallowed and only that entry is skipped.
                        // For example, a type name that does not resolve makes Type.GetType return
                        // null, and then Activator throws.
                        try
                        {
                            string section = REMOTE_HEADER + "-" + uri.ToString();

                            string typeStr;
                            store.Read(section, "type", out typeStr);

                            // The stored name has no assembly part, so Type.GetType finds the type
                            // only in the calling assembly or in mscorlib.
                            Type type = Type.GetType(typeStr);

                            var remoteInfoObj = Activator.CreateInstance(type);
                            
                            if (remoteInfoObj is IRemoteVPMInfo)
                            {
                                if(remoteInfoObj is RemoteVPMInfo)
                                {
                                    var remoteInfo = remoteInfoObj as RemoteVPMInfo;
                                    remoteInfo.Address = new Uri(uri);

                                    VPMInfo newInfo = null;
                                    // A live query sets Info. If the VPM cannot be reached, it is
                                    // still listed with the saved name and IsLocal flag, which
                                    // RemoteVPMInfo falls back to while Info is null.
                                    if (communicator.QueryVPMInfo(remoteInfo.Address, out newInfo))
                                    {
                                        remoteInfo.Info = newInfo;
                                    }
                                    else
                                    {
                                        remoteInfo.Info = null;

                                        string readIsLocal;
                                        store.Read(section, "IsLocal", out readIsLocal);
                                        string readName;
                                        store.Read(section, "Name", out readName);
                                        remoteInfo.CachedVPMName = readName;
                                        bool isLocal = false;
                                        if (bool.TryParse(readIsLocal, out isLocal))
                                            remoteInfo.IsLocalCache = isLocal;
                                    }

                                    vpmList[remoteInfo.Address] = remoteInfo;
                                }
                                else if(remoteInfoObj is RemoteVPMInfoHF)//Backwards compat with hotfolders
                                {
                                    var remoteInfo = remoteInfoObj as RemoteVPMInfoHF;
                                    // Hotfolder entries are listed only if their psqueue.xrl can
                                    // be read now. Otherwise they are dropped, and a later Save no
                                    // longer writes them.
                                    remoteInfo.Address = new Uri(uri);

                                    // So we return something
                                    if (remoteInfo.UpdateInformation() == true)
                                        this.vpmList[remoteInfo.Address] = remoteInfo;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    });

            });
        }

        /// <summary>
        /// Gets the list of queue display names.
        /// </summary>
        /// <param name="actionEvt">The action event.</param>
        /// <returns>If successful.</returns>
        public bool GetListOfQueueDisplayNames(ClrActionEvent actionEvt)
        {
            StringCollection inData = actionEvt.GetInData();
            // InData order: [0] refresh first, [1] fetch print queues, [2] fetch cut queues, [3]
            // try to pick a single default. Each is parsed with Convert.ToBoolean.
            if (inData.Count < 4)
                return false;

            // Update before proceeding
            if (Convert.ToBoolean(inData[0]))
            {
                // Refreshes every VPM at the same time and waits for all of them before listing;
                // failed updates are ignored.
                Parallel.ForEach(vpmList, (vpm) => { vpm.Value.UpdateInformation(); });
            }

            bool trySelect = Convert.ToBoolean(inData[3]);
            StringCollection queues = new StringCollection();
            string selectableDefault = null;
            foreach (KeyValuePair<Uri, IRemoteVPMInfo> item in this.vpmList)
            {
                StringCollection remote;
                item.Value.GetQueueList(out remote, Convert.ToBoolean(inData[1]), Convert.ToBoolean(inData[2]));
                foreach( var queueDisplayName in remote)
                {
                    queues.Add(queueDisplayName);
                    if (trySelect && selectableDefault == null)
                    {
                        string queueName = null;
                        string cutter = null;
                        // The refresh flag is false here, so picking a default does not query each
                        // VPM again. A queue qualifies as the default when its cutter is found and
                        // is not named "Cutter" (ignoring case), and the first such queue wins.
                        if (this.GetQueueNameFromDisplayName(queueDisplayName, item.Value, out queueName, false) 
                            && item.Value.GetCutterFromQueueName(queueName, out cutter) 
                            && !string.Equals(cutter, "Cutter", StringComparison.OrdinalIgnoreCase))
                        {
                            selectableDefault = queueDisplayName;
                        }
                    }
                }
            }

            // Automatically choose if dropbox has only one choice
            if (trySelect)
            {
                // Tells the caller whether there was a real choice: "true" only when there is more
                // than one queue.
                actionEvt.m_processEvent(queues.Count > 1 ? "true" : "false",  null, null, 0);

                // With several queues the output is cut to one entry, the default or else the
                // first. For example, three queues with no qualifying cutter leave only queues[0],
                // while zero or one queue goes out unchanged.
                if (queues.Count > 1)
                {
                    if (selectableDefault != null)
                    {
                        queues.Clear();
                        queues.Add(selectableDefault);
                    }
                    else
                    {
                        var first = queues[0];
                        queues.Clear();
                        queues.Add(first);
                    }
                }
            }
            actionEvt.SetOutData(queues);

            return true;
        }

        /// <summary>
        /// Gets the VPM from display name.
        /// </summary>
        /// <param name="displayName">The display name.</param>
        /// <param name="vpm">The VPM.</param>
        /// <param name="queue">The queue.</param>
        /// <param name="refreshVPMInfo">if set to <c>true</c> refresh VPM info.</param>
        /// <returns>If successful getting the information.</returns>
        public bool GetVPMAndQueueFromDisplayName(string displayName, out IRemoteVPMInfo vpm, out String queue, bool refreshVPMInfo)
        {
            vpm = null;
            queue = null;
            // Returns the first VPM whose name suffix matches. Dictionary enumeration order is
            // unspecified, so when two VPMs produce the same display string, either may be
            // returned. Only the matched VPM is refreshed.
            foreach (KeyValuePair<Uri, IRemoteVPMInfo> item in this.vpmList)
            {
                if (GetQueueNameFromDisplayName(displayName, item.Value, out queue, refreshVPMInfo))
                {
                    vpm = item.Value;
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Gets the name of the queue from the display name.
        /// </summary>
        /// <param name="displayName">The display name.</param>
        /// <param name="vpm">The VPM.</param>
        /// <param name="queue">The queue.</param>
        /// <param name="refreshVPMInfo">if set to <c>true</c> to refresh the VPM info in the lists.</param>
        /// <returns>If successful</returns>
        public bool GetQueueNameFromDisplayName(string displayName, IRemoteVPMInfo vpm, out String queue, bool refreshVPMInfo)
        {
            // Example: VPMName "App - PC" gives end " - App - PC" (11 characters), and then "Q1 -
            // App - PC" yields queue "Q1".
            string end = " - " + vpm.VPMName;
            queue = null;
            try
            {
                // The suffix comparison ignores case. A display name shorter than end gives a
                // negative start index, which String.Compare rejects with
                // ArgumentOutOfRangeException, and that is turned into false below.
                if (String.Compare(displayName, displayName.Length - end.Length, end, 0, end.Length, true) == 0 && vpm != null)
                {
                    // The queue name keeps the display name's own casing.
                    queue = displayName.Substring(0, displayName.Length - end.Length);
                    if (refreshVPMInfo) 
                        vpm.UpdateInformation();
                    return true;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Removes the VPM from list.
        /// </summary>
        /// <param name="displayName">The display name.</param>
        /// <returns>If successful.</returns>
        public bool RemoveVPMFromList(string displayName)
        {
            IRemoteVPMInfo vpm;
            string queue;

            if (GetVPMAndQueueFromDisplayName(displayName, out vpm, out queue, false))
            {
                IRemoteVPMInfo rem;
                return this.vpmList.TryRemove(vpm.Address, out rem);
            }

            // A name that matches no VPM still reports true. False comes only from TryRemove, when
            // the address is no longer in the dictionary.
            return true;
        }

        /// <summary>
        /// Returns true if any listed VPM reports IsLocal. For a RemoteVPMInfo without live Info,
        /// that is the cached flag from the store, so no connection is checked here.
        /// </summary>
        public bool IsLocalVPMConnected()
        {
            foreach(var vpm in vpmList)
            {
                if(vpm.Value.IsLocal)
                    return true;
            }
            return false;
        }
    }
}
