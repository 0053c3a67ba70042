/*
 * Provides a dialog that looks for remote VPM services on the network and returns the ones the
 * user picks. The constructor and the retry button start a background UDP discovery that runs for
 * ten seconds. For each service it finds, the code resolves the service's metadata, asks it for
 * its VPMInfo and adds an entry to RemoteList on the UI thread. When the search ends, the dialog
 * shows a retry button. OK copies the selected items into SelectedList, while Browse adds one
 * address typed by the user, so long as it is not in ExistingList and its information can be
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Brarenix.DraneVel.Common;
using Brarenix.DraneVel.Properties;
using PSQueueNet.RemoteCommunication;

namespace Brarenix.DraneVel.RemoteCommunications
{
    /// <summary>
    /// Interaction logic for RemoteVPMSelector.xaml
    /// </summary>
    public partial class RemoteVPMSelector : Window
    {
        /// <summary>
        /// Holds the search in progress, or null when none is running. UpdateRemoteVPMs sets it,
        /// and DiscoveryFindCompleted clears it, so OK and Browse cancel a search only while one is
        /// running.
        /// </summary>
        private  DiscoveryClient discoveryClient;

        public RemoteVPMSelector()
        {
            RemoteList = new ObservableCollection<object>();

            SelectedList = new List<IRemoteVPMInfo>();

            ExistingList = new List<IRemoteVPMInfo>();
            
            // DataContext is set before InitializeComponent so that the window's own properties
            // can serve as binding sources once the XAML loads.
            DataContext = this;
            DisplayCutDevices = false;
            DisplayPrintDevices = false;

            InitializeComponent();
            InfoMessage.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.SEARCHING_FOR_PRODUCTS);
            ErrorMessage.Visibility = Visibility.Collapsed;

            // Discovery starts on a pool thread so that building the client does not block the
            // window. Callers can still set the Display flags after construction, because each
            // result reads them only when it reaches the UI thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                UpdateRemoteVPMs();
            });
        }

        /// <summary>
        /// Holds three kinds of item: IRemoteVPMInfo for a usable device, a string for a device
        /// that lacks the wanted capability, and a Uri for a device whose security negotiation
        /// failed.
        /// </summary>
        public ObservableCollection<object> RemoteList { get; set; }
        public List<IRemoteVPMInfo> SelectedList { get; set; }
        /// <summary>
        /// Addresses in this list are skipped both by discovery and by Browse.
        /// </summary>
        public List<IRemoteVPMInfo> ExistingList { get; set; }
        public bool DisplayCutDevices { get; set; }
        public bool DisplayPrintDevices { get; set; }

        /// <summary>
        /// Runs once for each discovery result. Because the search began on a pool thread, this
        /// handler may run off the UI thread, so every change to RemoteList or to controls goes
        /// through the Dispatcher.
        /// </summary>
        private void DiscoveryFindProgressChanged(object sender, FindProgressChangedEventArgs eventArgs)
        {
            try
            {
                // Resolve the endpoints of the found service
                using (IEnumerator<ServiceEndpoint> iter = MetadataResolver.Resolve(typeof(IRemoteConnection), eventArgs.EndpointDiscoveryMetadata.Address).GetEnumerator())
                {
                    // A service may expose several IRemoteConnection endpoints. The duplicate
                    // check below uses the discovered address, not each endpoint's address.
                    while (iter.MoveNext())
                    {
                        ServiceEndpoint endpoint = iter.Current;
                        bool foundInExistingList = false;
                        foreach (IRemoteVPMInfo remoteinfo in ExistingList)
                        {
                            if (eventArgs.EndpointDiscoveryMetadata.Address.Uri == remoteinfo.Address)
                            {
                                foundInExistingList = true;
                                break;
                            }
                        }
                        if (!foundInExistingList)
                        {
                            // Create a channel to the found service
                            ChannelFactory<IRemoteConnection> connectionFactory = new ChannelFactory<IRemoteConnection>(endpoint.Binding, endpoint.Address);
                            IRemoteConnection connectionClient = connectionFactory.CreateChannel();
                            try
                            {
                                // This call to the remote service can fail with the exceptions
                                // caught below.
                                VPMInfo info = connectionClient.GetVPMInfo();
                                RemoteVPMInfo remoteInfo = new RemoteVPMInfo();
                                remoteInfo.Info = info;
                                remoteInfo.Address = eventArgs.EndpointDiscoveryMetadata.Address.Uri;

                                InfoMessage.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // Example: with only DisplayCutDevices true and a device whose
                                    // CanCut is false, the list gets the device's DisplayName
                                    // followed by a space and the localized "no cutter installed"
                                    // text, and the info message is left as it was.
                                    if ((DisplayCutDevices && remoteInfo.CanCut) || (DisplayPrintDevices && remoteInfo.CanPrint))
                                    {
                                        RemoteList.Add(remoteInfo);
                                        InfoMessage.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.SELECT_PRODUCTS_FROM_LIST);
                                    }
                                    else
                                    {
                                        String displayString = remoteInfo.Info.DisplayName;
                                        if (DisplayCutDevices && !remoteInfo.CanCut)
                                        {
                                            displayString += (" " + LocalizationManager.Instance.LocalizeString(Properties.Resources.NO_CUTTER_INSTALLED));
                                        }
                                        if (DisplayPrintDevices && !remoteInfo.CanPrint)
                                        {
                                            displayString += (" " + LocalizationManager.Instance.LocalizeString(Properties.Resources.NO_PRINTER_INSTALLED));
                                        }

                                        RemoteList.Add(displayString);
                                    }
                                }));

                            }
                            catch (System.ServiceModel.Security.SecurityNegotiationException securityException)
                            {
                                // This catch must come before the CommunicationException catch,
                                // because SecurityNegotiationException derives from it. Here the
                                // bare URI is listed and the error message is shown, whereas other
                                // communication failures are only logged.
                                Debugger.Log(1, "SecurityNegotiationException", securityException.Message + " at address " + endpoint.Address.ToString());
                                InfoMessage.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.RemoteList.Add(endpoint.Address.Uri);
                                    ErrorMessage.Visibility = Visibility.Visible;
                                }));
                            }
                            catch (System.ServiceModel.CommunicationException communicationException)
                            {
                                Debugger.Log(1, "CommunicationException", communicationException.Message + " at address " + endpoint.Address.ToString());
                            }
                            finally
                            {
                                // The factory is closed whether or not GetVPMInfo succeeded.
                                connectionFactory.Close();
                            }
                        }
                    }
                }
            }
            catch (System.InvalidOperationException)
            {
            }
            catch (System.ServiceModel.EndpointNotFoundException)
            {
            }
            catch (Exception exception)
            {
                // Catches anything else from metadata resolution or enumeration, and logs it
                // against the discovered address.
                Debugger.Log(1, "CommunicationException", exception.Message + " at address " + eventArgs.EndpointDiscoveryMetadata.Address.ToString());
            }
        }

        private void DiscoveryFindCompleted(object sender, FindCompletedEventArgs e)
        {
            // Clearing the field here stops OK and Browse from cancelling a search that has
            // already finished.
            discoveryClient = null;
            InfoMessage.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Strings and Uri entries count as well, so "no products found" appears only when
                // nothing at all was discovered.
                if (RemoteList.Count == 0)
                {
                    InfoMessage.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.NO_PRODUCTS_FOUND);
                }
                RetryButton.Visibility = Visibility.Visible;
                waitControl.StopAnimation();
                waitControl.Visibility = Visibility.Hidden;
            }));
        }


        // Find the name of all VPMs connected to the network and add them to the list
        private void UpdateRemoteVPMs()
        {
            // The InvalidOperationException and EndpointNotFoundException handlers below leave the
            // search unstarted, with no message.
            try
            {
                // dynamically find all ServiceType endpoints 
                UdpDiscoveryEndpoint discoveryEndpoint = new UdpDiscoveryEndpoint();
                // Any earlier client is cancelled and closed before the field is replaced, so its
                // handlers cannot keep adding to the list.
                if (discoveryClient != null)
                {
                    discoveryClient.CancelAsync(discoveryClient);
                    discoveryClient.Close();
                }
                // DiscoveryClient should find all application ServiceType endpoints. 
                discoveryClient = new DiscoveryClient(discoveryEndpoint);

                // Both handlers are attached before FindAsync, so that no result is missed.
                discoveryClient.FindCompleted += new EventHandler<FindCompletedEventArgs>(DiscoveryFindCompleted);
                discoveryClient.FindProgressChanged += new EventHandler<FindProgressChangedEventArgs>(DiscoveryFindProgressChanged);

                // The search looks for metadata-exchange endpoints that advertise
                // IRemoteConnection, limited to an exact match on the one scope. After ten seconds
                // FindCompleted is raised.
                FindCriteria criteria = FindCriteria.CreateMetadataExchangeEndpointCriteria(typeof(IRemoteConnection));
 
                criteria.Scopes.Add(new Uri("net.tcp://www.vendor.example/vpm"));
                criteria.Duration = TimeSpan.FromSeconds(10.0);
                criteria.ScopeMatchBy = FindCriteria.ScopeMatchByExact;
                // begin Async find for services that match the criteria defined above
                discoveryClient.FindAsync(criteria);
            }
            catch (System.InvalidOperationException)
            {
            }
            catch (System.ServiceModel.EndpointNotFoundException)
            {
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (discoveryClient != null)
            {
               discoveryClient.CancelAsync(discoveryClient);
            }

            // Only entries from the list selection are copied. A Browse entry is added by
            // BrowseButton_Click instead.
            DialogResult = true;
            foreach (object o in listBox.SelectedItems)
            {
                SelectedList.Add(o as IRemoteVPMInfo);
            }
            Close();
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The buffer capacity and the length passed to the native call are both 256, so
                // the two must be changed together.
                StringBuilder sb = new StringBuilder(256);
                System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(this);
                if (BrarenixInteropHelper.BrowseForRemoteQueue(wih.Handle, sb, 256, 0x3))
                {
                    // Text that is not a valid URI throws here and lands in the empty catch below,
                    // so nothing happens and the dialog stays open.
                    Uri uri = new Uri(sb.ToString());
                    bool foundInExistingList = false;
                    foreach (IRemoteVPMInfo remoteinfo in ExistingList)
                    {
                        if (uri == remoteinfo.Address)
                        {
                            foundInExistingList = true;
                            break;
                        }
                    }
                    if (!foundInExistingList)
                    {
                        IRemoteVPMInfo info = new RemoteVPMInfoHF();
                        info.Address = uri;
                        // The dialog closes with a result only when UpdateInformation returns
                        // true. Otherwise the user stays in the dialog with nothing added.
                        if (info.UpdateInformation())
                        {
                            SelectedList.Add(info);

                            if (discoveryClient != null)
                            {
                                discoveryClient.CancelAsync(discoveryClient);
                            }

                            DialogResult = true;
                            Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void RetryButton_Click(object sender, RoutedEventArgs e)
        {
            // The button is hidden again until DiscoveryFindCompleted shows it, so a second search
            // cannot start while one is running.
            RetryButton.Visibility = Visibility.Hidden;
            
            InfoMessage.Text = LocalizationManager.Instance.LocalizeString(Properties.Resources.SEARCHING_FOR_PRODUCTS);
            ErrorMessage.Visibility = Visibility.Collapsed;

            waitControl.StartAnimation();
            waitControl.Visibility = Visibility.Visible;
            // The list is emptied before the new search, so results are not shown twice.
            RemoteList.Clear();

            System.Threading.Tasks.Task.Run(() =>
            {
                UpdateRemoteVPMs();
            });
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's URI through the operating system shell.
            Process.Start(e.Uri.ToString());
        }
    }
}
