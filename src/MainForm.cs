/*
 * Announces this machine on the network and answers a host's framed commands, logging every step
 * in LogList. Run finds the local adapter whose address contains the configured prefix, and then
 * UDPWorker binds a UDP socket on port 1110. Until a TCP session exists, it broadcasts CMD_MT_FREE
 * once a second; after that it sends keepalives when they are enabled. A CMD_MT_CONNECT received
 * on UDP starts TCPThread, which connects back to the sender on port 1111 and handles the commands
 * that arrive there. The worker, socket callbacks and TCP thread share the flags, sockets and
 * UDPRemote, and they reach the UI only through Invoke. Head parameters persist in HKLM and are
 * loaded when the form loads.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace DiagHead
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Milliseconds between UDP keepalives; CMD_MT_STARTKEEPALIVE replaces it with the second
        /// field of its payload.
        /// </summary>
        private int iKeepAlivePause = 1000;
        /// <summary>
        /// Filled from the registry, changed by the options dialog or CMD_MT_SETCOLOR, and passed
        /// into every command this form builds.
        /// </summary>
        private sHeadParams HeadParams = new sHeadParams();
        /// <summary>
        /// Run fills these four from the selected adapter; sNetworkPrefix comes only from the
        /// registry.
        /// </summary>
        private string sSystemName = string.Empty;
        private string sSystemIP = string.Empty;
        private string sNetworkMask = string.Empty;
        private string sGateway = string.Empty;
        private string sNetworkPrefix = string.Empty;

        /// <summary>
        /// bRunning blocks closing the form. bConnected is set by the TCP thread after a successful
        /// connect and switches the UDP loop from broadcasting CMD_MT_FREE to keepalive mode.
        /// bSendKeepalive is toggled by TCP commands.
        /// </summary>
        private bool bRunning = false;
        private bool bConnected = false;
        private bool bSendKeepalive = false;

        /// <summary>
        /// Set to null before it is closed, so a receive callback that fails afterwards sees null
        /// and exits without reporting. UDPRemote starts as broadcast, CMD_MT_CONNECT points it at
        /// the host, and closing the TCP session resets it.
        /// </summary>
        private Socket UDPSocket = null;
        private IPEndPoint UDPRemote = null;
        private IPEndPoint UDPSender = null;
        /// <summary>
        /// Holds received bytes until a whole frame is present; frames longer than 1024 are
        /// rejected. UDPRecvSize counts the buffered bytes, and UDPRecvOffset is where the next
        /// receive writes.
        /// </summary>
        private byte[] UDPRecvBuf = new byte[1024];
        private int UDPRecvSize = 0;
        private int UDPRecvOffset = 0;

        /// <summary>
        /// TCP counterparts of the UDP buffer fields, with the same meaning.
        /// </summary>
        private Socket TCPSocket = null;
        private byte[] TCPRecvBuf = new byte[1024];
        private int TCPRecvSize = 0;
        private int TCPRecvOffset = 0;

        /// <summary>
        /// A null TCPThread means no session is running. Setting TCPThreadEnd releases the thread's
        /// wait and ends the session.
        /// </summary>
        private Thread TCPThread = null;
        private ManualResetEvent TCPThreadEnd = new ManualResetEvent(false);

        /// <summary>
        /// Opened by CMD_MT_ACTIVATEMESTECHNIC and closed by CMD_MT_CLOSEMESTECHNIC or at the end
        /// of the TCP session.
        /// </summary>
        private Socket UDPMTSocket = null; 

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens or creates the key and rewrites each missing or out-of-range value with its
        /// default before reading it. After this, the registry holds a valid value for each of the
        /// five settings.
        /// </summary>
        private void LoadSettings()
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\IXVIVAN\\DiagHeadEmul");
            
            object ob = key.GetValue("HeadType");
            // Only the BASIC and ECO values are accepted.
            if ( ob == null || (((int)ob != (int)eHeadTypes.BASIC) && ((int)ob != (int)eHeadTypes.ECO)) )
                key.SetValue("HeadType", (int)eHeadTypes.BASIC);
            HeadParams.HeadType = (eHeadTypes)key.GetValue("HeadType", (int)eHeadTypes.BASIC);

            ob = key.GetValue("HeadColor");
            // The colour is stored as the character code of a digit from '0' to '7'; for example,
            // 51 reads back as '3'.
            if ( ob == null || ((int)ob < '0' || (int)ob > '7') )
                key.SetValue("HeadColor", (int)'0');
            HeadParams.cColor = Convert.ToChar(key.GetValue("HeadColor", (int)'0'));

            ob = key.GetValue("SignalQuality");
            if ( ob == null || ((int)ob < 0 || (int)ob > 100) )
                key.SetValue("SignalQuality", 70);
            HeadParams.iSignalQuality = (int)key.GetValue("SignalQuality", 70);

            ob = key.GetValue("Version");
            if ( ob == null || ((int)ob < 0 || (int)ob > 999) )
                key.SetValue("Version", 999);
            HeadParams.iVersion = (int)key.GetValue("Version", 999);

            // The prefix is only checked for presence, not validated. SaveSettings does not write
            // it, so it can only be changed in the registry.
            if (key.GetValue("NetworkPrefix") == null)
                key.SetValue("NetworkPrefix", "192.168.68.");
            sNetworkPrefix = (string)key.GetValue("NetworkPrefix", "192.168.68.");
            key.Close();
        }

        /// <summary>
        /// Writes the four head parameters, with the colour stored as its character code to match
        /// LoadSettings.
        /// </summary>
        private void SaveSettings()
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\IXVIVAN\\DiagHeadEmul");
            key.SetValue("HeadType", (int)HeadParams.HeadType);
            key.SetValue("HeadColor", (int)HeadParams.cColor);
            key.SetValue("SignalQuality", HeadParams.iSignalQuality);
            key.SetValue("Version", HeadParams.iVersion);
            key.Close();
        }

        /// <summary>
        /// Clears the previous run's network values, so a stale IP cannot satisfy the check below.
        /// </summary>
        private void startToolStripMenuItem_Click(object sender, EventArgs e)
        {
            sSystemName = string.Empty;
            sSystemIP = string.Empty;
            sNetworkMask = string.Empty;
            sGateway = string.Empty;

            LogList.Items.Clear();
            LogList.Items.Add("Started...");
            
            try
            {
                sSystemName = SystemInformation.ComputerName;
                LogList.Items.Add("Detected SystemName: "+sSystemName);

                // Every address of every IP-enabled adapter is tested, and each match overwrites
                // the last, so the last match wins. Contains is a substring test, so the prefix
                // can match anywhere in the address text.
                ManagementObjectSearcher query = new ManagementObjectSearcher("Select * from Win32_NetworkAdapterConfiguration Where IPEnabled = True");
                ManagementObjectCollection queryCollection = query.Get();
                foreach (ManagementObject mo in queryCollection)
                {
                    String[] sIP = (String[])mo["IPAddress"];
                    String[] sSubnet = (String[])mo["IPSubnet"];
                    String[] sGW = (String[])mo["DefaultIPGateway"];
                    for ( int i = 0 ; i < sIP.Length ; i ++ )
                    {
                        if (sIP[i].Contains(sNetworkPrefix))
                        {
                            sSystemIP = sIP[i];
                            // The mask is taken at the same index as the matching address; the
                            // gateway always comes from the first entry.
                            if (sSubnet != null)
                                sNetworkMask = sSubnet[i];
                            else
                                sNetworkMask = "0.0.0.0";
                
                            if (sGW != null)
                                sGateway = sGW[0];
                            else
                                sGateway = "0.0.0.0";

                            LogList.Items.Add("Using Network Adapter: " + mo["Caption"]);
                            LogList.Items.Add("IP:" + sSystemIP + " MASK:" + sNetworkMask + " GW:" + sGateway);
                        }
                    }
                }
                // With no match, the exception is logged and shown, and the menu state is left
                // unchanged.
                if (sSystemIP == "")
                    throw new Exception("No enabled adapter with IP \"" + sNetworkPrefix + "\" found!");

                // Reset before the worker starts so that its loop begins by broadcasting
                // CMD_MT_FREE.
                bConnected = false;
                UDPWorker.RunWorkerAsync(this);
            }
            catch (Exception ex)
            {
                LogList.Items.Add(ex.Message);
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Reached only when the worker started without an exception.
            RunButton.Enabled = false;
            StopButton.Enabled = true;
            OptionsButton.Enabled = false;
            bRunning = true;
        }

        /// <summary>
        /// Restores the idle menu state. The UDP worker also calls it through Invoke after an
        /// error.
        /// </summary>
        private void StopButtonProcess()
        {
            RunButton.Enabled = true;
            StopButton.Enabled = false;
            OptionsButton.Enabled = true;
            bRunning = false;
        }

        /// <summary>
        /// Signals the TCP thread to finish and drops the reference; the thread's finally block
        /// clears it as well.
        /// </summary>
        private void StopButton_Click(object sender, EventArgs e)
        {
            TCPThreadEnd.Set();
            TCPThread = null;

            // Pumps messages while waiting instead of blocking. The worker calls LogList.Invoke,
            // which needs the UI thread, so a blocking wait could hang. Cancellation is seen at
            // the top of the loop, so this can take up to one pause.
            UDPWorker.CancelAsync();
            while (UDPWorker.IsBusy)
                Application.DoEvents();

            LogList.Items.Add("...Stoped");
            StopButtonProcess();
        }

        /// <summary>
        /// Closing is refused while running, which also applies to the Exit menu item.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (bRunning)
            {
                MessageBox.Show("Can't close application, while in running state!", "Can't close", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Delegate types used to marshal log, menu, LED and status updates onto the UI thread from
        /// the worker, socket callbacks and TCP thread.
        /// </summary>
        private delegate void LogListDelegate(string str);
        private delegate void StopButtonProcessDelegate();
        private delegate void LedStatusDelegate(Image image);
        private delegate void ConnectionStatusDelegate(string str);

        /// <summary>
        /// Settings load here, so HeadParams and the prefix are ready before Run can be used.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            this.Text += Application.ProductVersion;
            LoadSettings();
        }

        private void AddLogList(string str)
        {
            LogList.Items.Add(str);
        }

        private void SetLedStatus(Image image)
        {
            LedStatus.Image = image;
        }

        private void SetConnectionStatus(string str)
        {
            ConnectionStatus.Text = str;
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread for the whole session. It owns UDPSocket and closes
        /// it in finally.
        /// </summary>
        private void UDPWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                UDPSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                UDPSocket.EnableBroadcast = true;
                UDPSocket.MulticastLoopback = false;
                UDPRecvSize = 0;
                UDPRecvOffset = 0;
                // Binding to the selected adapter's address makes broadcasts leave through that
                // adapter and fixes the local port at 1110.
                UDPSocket.Bind(new IPEndPoint(IPAddress.Parse(sSystemIP), 1110));
                UDPRemote = new IPEndPoint(IPAddress.Broadcast, 1110);
                UDPSender = new IPEndPoint(IPAddress.Any, 0);
                EndPoint eSender = UDPSender;
                // Receiving starts once here; OnRecvUDP re-arms itself after each datagram.
                UDPSocket.BeginReceiveFrom(UDPRecvBuf, UDPRecvOffset, UDPRecvBuf.Length - UDPRecvSize, SocketFlags.None, ref eSender, new AsyncCallback(OnRecvUDP), null);

                // Runs in one of three modes: no TCP session broadcasts CMD_MT_FREE every second;
                // an active session with keepalive enabled sends a keepalive to UDPRemote every
                // iKeepAlivePause ms; otherwise the loop idles for 500 ms.
                while (!UDPWorker.CancellationPending)
                {
                    if (!bConnected)
                    {
                        LogList.Invoke(new LogListDelegate(AddLogList), "Sending CMD_MT_FREE");
                        string sstr = CommandsClass.GetCmdMTFree(sSystemName, sSystemIP, HeadParams.cColor, "101", HeadParams.iSignalQuality, sNetworkMask, sGateway, "???", 0, "1");
                        byte[] cmd = CommandsClass.MakeCmd(HeadParams.HeadType, (int)eCommands.CMD_MT_FREE, "CMD_MT_FREE", sstr);
                        UDPSocket.SendTo(cmd, UDPRemote);
                        Thread.Sleep(1000);
                    }
                    else if (bSendKeepalive)
                    {
                        LogList.Invoke(new LogListDelegate(AddLogList), "Sending CMD_MT_KEEPALIVE");
                        string sstr = CommandsClass.GetCmdMTKeepAlive(sSystemName, sSystemIP, "101", HeadParams.iSignalQuality, "1");
                        byte[] cmd = CommandsClass.MakeCmd(HeadParams.HeadType, (int)eCommands.CMD_MT_KEEPALIVE, "", sstr);
                        UDPSocket.SendTo(cmd, UDPRemote);
                        Thread.Sleep(iKeepAlivePause);
                    }
                    else
                        Thread.Sleep(500);
                }
            }
            catch (Exception ex)
            {
                // A null socket means the stop path already closed it, so the error is expected
                // and is dropped.
                if (UDPSocket == null)
                    return;
                LogList.Invoke(new LogListDelegate(AddLogList), ex.Message);
                MessageBox.Show(ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Restores the idle menu state on the UI thread after an unexpected error.
                this.Invoke(new StopButtonProcessDelegate(StopButtonProcess));
            }
            finally
            {
                // The field is cleared before Close so that OnRecvUDP, which fails once the socket
                // closes, finds null and returns quietly.
                if (UDPSocket != null)
                {
                    Socket socket = UDPSocket;
                    UDPSocket = null;
                    socket.Close();
                }
            }
        }

        /// <summary>
        /// Returns how many buffered bytes to consume. It returns the whole buffer when the length
        /// field is out of range, 0 when the frame is incomplete, and otherwise the frame length.
        /// The length and command ID are four hex digits each, at offsets 3 and 7. For example, a
        /// length of "0020" gives 32, so with 20 bytes buffered it returns 0 and waits. Non-hex
        /// digits throw, which is handled in OnRecvUDP.
        /// </summary>
        private int ProcessCommandUDP(IPEndPoint From)
        {
            int iRecvLen = Convert.ToInt32(Encoding.ASCII.GetString(UDPRecvBuf, 3, 4), 16);
            int iRecvID = Convert.ToInt32(Encoding.ASCII.GetString(UDPRecvBuf, 7, 4), 16);

            if (iRecvLen < 15 || iRecvLen > UDPRecvBuf.Length)
                return UDPRecvSize;

            if (iRecvLen > UDPRecvSize)
                return 0;

            // The payload starts at offset 11 and is the frame length minus 16 bytes long. For
            // example, a frame length of 32 gives 16 bytes at offsets 11 to 26.
            int iDataLen = Math.Max(iRecvLen - 16, 0);

            string sstr;
            switch (iRecvID)
            {
                // Flashes the LED for 300 ms on and 300 ms off. The sleeps run on the receive
                // callback, so they delay the next receive.
                case (int)eCommands.CMD_MT_TEST:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_TEST");
                    this.Invoke(new LedStatusDelegate(SetLedStatus), Properties.Resources.LedOn);
                    Thread.Sleep(300);
                    this.Invoke(new LedStatusDelegate(SetLedStatus), Properties.Resources.LedOff);
                    Thread.Sleep(300);
                    break;
                case (int)eCommands.CMD_MT_SETCOLOR:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_SETCOLOR");
                    // Parses four characters at offset 11 as a decimal number and adds 48, the
                    // code of '0'. For example, " 5" becomes the colour '5'. The new colour is
                    // saved and echoed back in RESP_SETCOLOR.
                    int iCol = Convert.ToInt32(Encoding.ASCII.GetString(UDPRecvBuf, 11, 4).Trim(), 10);
                    HeadParams.cColor = Convert.ToChar(iCol + 48);
                    SaveSettings();
                    LogList.Invoke(new LogListDelegate(AddLogList), "Sending RES_SETCOLOR");
                    UDPSocket.SendTo(
                        CommandsClass.MakeCmd(HeadParams.HeadType, (int)eRespCommands.RESP_SETCOLOR,
                            "", CommandsClass.GetCmdRespColorChange(sSystemIP, HeadParams.cColor)), 
                        UDPRemote
                    );
                    break;
                case (int)eCommands.CMD_MT_SETIPNR:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_SETIPNR");
                    LogList.Invoke(new LogListDelegate(AddLogList), "Sending RES_SETIPNR");
                    // Unlike the other replies, this one goes straight to the sender's address on
                    // port 1110 instead of UDPRemote.
                    UDPSocket.SendTo(
                        CommandsClass.MakeCmd(HeadParams.HeadType, (int)eRespCommands.RESP_SETIPNR, "",
                            CommandsClass.GetCmdRespSetIPNr("000.000.000.000", "000.000.000.000", sSystemName, sSystemName, HeadParams.cColor)),
                        new IPEndPoint(From.Address, 1110)
                    );
                    break;
                case (int)eCommands.CMD_MT_CONNECT:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_CONNECT");

                    // Retargets later UDP sends at the connecting host; the TCP thread reads this
                    // address to know where to connect.
                    UDPRemote = new IPEndPoint(From.Address, 1110);

                    try
                    {
                        // Starts a TCP session only if none exists, so a repeated CONNECT still
                        // gets a reply without starting a second thread.
                        if (TCPThread == null)
                        {
                            TCPThreadEnd.Reset();
                            TCPThread = new Thread(new ThreadStart(TCPWorker_DoWork));
                            TCPThread.Start();
                        }
                    }
                    catch (Exception)
                    {
                        TCPThread = null;
                    }
                    LogList.Invoke(new LogListDelegate(AddLogList), "Sending RES_CONNECT");
                    // The received payload is echoed back inside RESP_CONNECT.
                    sstr = Encoding.ASCII.GetString(UDPRecvBuf, 11, iDataLen);
                    UDPSocket.SendTo(
                        CommandsClass.MakeCmd(HeadParams.HeadType, (int)eRespCommands.RESP_CONNECT, "",
                            CommandsClass.GetCmdRespConnect(sSystemIP, sstr)),
                        UDPRemote
                    );
                    break;
                case (int)eRespCommands.RESP_KEEPALIVE:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received RESP_KEEPALIVE");
                    break;
                // These two IDs are ignored on UDP; ProcessCommandTCP handles them.
                case (int)eCommands.CMD_MT_DISCONNECT:
                case (int)eCommands.CMD_MT_SETTIME:
                default:
                    break;
            }

            return iRecvLen;
        }

        /// <summary>
        /// Runs on a socket callback thread for each datagram. Datagrams from this machine's own
        /// address are skipped, which filters out its own broadcasts. Unlike the TCP path, at most
        /// one frame is processed per datagram. When the first byte is not '#', everything buffered
        /// is discarded.
        /// </summary>
        private void OnRecvUDP(IAsyncResult ar)
        {
            try
            {
                EndPoint eSender = UDPSender;
                int iLen = UDPSocket.EndReceiveFrom(ar, ref eSender);
                if (iLen > 0)
                {
                    if (!IPAddress.Parse(sSystemIP).Equals(((IPEndPoint)eSender).Address))
                    {
                        UDPRecvOffset += iLen;
                        UDPRecvSize += iLen;
                        if (UDPRecvBuf[0] != '#')
                        {
                            UDPRecvOffset = 0;
                            UDPRecvSize = 0;
                        }
                        else if (UDPRecvSize >= 15)
                        {
                            // Consumed bytes are dropped and the rest is shifted to the front. For
                            // example, with 40 bytes buffered and a 32-byte frame, bytes 32 to 39
                            // move to 0 to 7 and the next receive writes at 8.
                            int iCmdSize = ProcessCommandUDP((IPEndPoint)eSender);
                            UDPRecvSize -= iCmdSize;
                            UDPRecvOffset = UDPRecvSize;
                            if (iCmdSize > 0 && UDPRecvSize > 0)
                                for (int i = 0; i < UDPRecvSize; i++)
                                    UDPRecvBuf[i] = UDPRecvBuf[i + iCmdSize];

                        }
                    }
                    // A fresh any-address endpoint is passed to each receive so that the next
                    // sender's address can be filled in. The receive is re-armed only when iLen is
                    // positive.
                    UDPSender = new IPEndPoint(IPAddress.Any, 0);
                    eSender = UDPSender;
                    UDPSocket.BeginReceiveFrom(UDPRecvBuf, UDPRecvOffset, UDPRecvBuf.Length - UDPRecvSize, SocketFlags.None, ref eSender, new AsyncCallback(OnRecvUDP), null);
                }
            }
            catch (Exception ex)
            {
                // A null socket means the worker closed it, so this error is expected. Any other
                // error stops the whole session on the UI thread.
                if (UDPSocket == null)
                    return;
                LogList.Invoke(new LogListDelegate(AddLogList), ex.Message);
                MessageBox.Show(ex.Message, "Error!!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Invoke(new EventHandler(StopButton_Click), this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs on its own thread for one TCP session. It connects to the address from
        /// CMD_MT_CONNECT, sets bConnected so the UDP loop stops broadcasting CMD_MT_FREE, starts
        /// receiving, and waits. The wait ends when CMD_MT_DISCONNECT arrives, the peer closes the
        /// connection, or Stop is used.
        /// </summary>
        private void TCPWorker_DoWork()
        {
            try
            {
                TCPRecvSize = 0;
                TCPRecvOffset = 0;
                LogList.Invoke(new LogListDelegate(AddLogList), "Connecting via TCP to " + UDPRemote.Address.ToString() + ":1111");
                TCPSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                TCPSocket.Connect(new IPEndPoint(UDPRemote.Address, 1111));
                bConnected = true;
                this.Invoke(new ConnectionStatusDelegate(SetConnectionStatus), "Connected");
                TCPSocket.BeginReceive(TCPRecvBuf, TCPRecvOffset, TCPRecvBuf.Length - TCPRecvSize, SocketFlags.None, new AsyncCallback(OnRecvTCP), null);
                TCPThreadEnd.WaitOne();
            }
            catch (Exception ex)
            {
                LogList.Invoke(new LogListDelegate(AddLogList), ex.Message);
                MessageBox.Show(ex.Message, "Error!!!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Invoke(new EventHandler(StopButton_Click), this, EventArgs.Empty);
            }
            finally
            {
                // Cleanup returns the emulator to its unconnected state: UDPRemote goes back to
                // broadcast, keepalives stop and TCPThread clears, so a later CONNECT can start a
                // new session. bConnected is only cleared when a TCP socket was created.
                if (TCPSocket != null)
                {
                    LogList.Invoke(new LogListDelegate(AddLogList), "Closed TCP connection to host " + UDPRemote.Address.ToString());
                    bConnected = false;
                    Socket socket = TCPSocket;
                    TCPSocket = null;
                    socket.Close();
                    UDPRemote = new IPEndPoint(IPAddress.Broadcast, 1110);
                }
                if (UDPMTSocket != null)
                {
                    UDPMTSocket.Close();
                    UDPMTSocket = null;
                }
                this.Invoke(new ConnectionStatusDelegate(SetConnectionStatus), "Disconnected");
                TCPThread = null;
                bSendKeepalive = false;
            }
        }

        /// <summary>
        /// Uses the same framing and return rule as ProcessCommandUDP. Here the replies go over the
        /// TCP socket, except for RESP_ADCREQUEST.
        /// </summary>
        private int ProcessCommandTCP()
        {
            int iRecvLen = Convert.ToInt32(Encoding.ASCII.GetString(TCPRecvBuf, 3, 4), 16);
            int iRecvID = Convert.ToInt32(Encoding.ASCII.GetString(TCPRecvBuf, 7, 4), 16);

            if (iRecvLen < 15 || iRecvLen > TCPRecvBuf.Length)
                return TCPRecvSize;

            if (iRecvLen > TCPRecvSize)
                return 0;

            int iDataLen = Math.Max(iRecvLen - 16, 0);

            string sstr;
            string[] strtemp;
            int[] idt;
            int i, j;
            EndPoint endpoint;
            string sRecv;
            string[] sSplit;
            string str;
            switch (iRecvID)
            {
                case (int)eCommands.CMD_MT_DISCONNECT:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_DISCONNECT");
                    TCPThreadEnd.Set();
                    break;
                case (int)eCommands.CMD_MT_SETTIME:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_SETTIME");
                    // The payload is split on spaces and empty tokens are skipped, so repeated
                    // spaces are allowed. The idt array holds six values, and the fourth to sixth
                    // are printed before the first three. For example, "1 2 3 4 5 6" logs
                    // "04-05-06 01:02:03".
                    sstr = Encoding.ASCII.GetString(TCPRecvBuf, 11, iDataLen);
                    strtemp = sstr.Split(' ');
                    idt = new int[6];
                    i = 0;
                    for (j = 0; j < strtemp.Length; j++)
                        if (strtemp[j].Trim() != "")
                            idt[i++] = Convert.ToInt32(strtemp[j].Trim());
                    sstr = String.Format("{0:D2}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}", idt[3], idt[4], idt[5], idt[0], idt[1], idt[2]);
                    LogList.Invoke(new LogListDelegate(AddLogList), sstr);
                    break;
                case (int)eCommands.CMD_MT_ACTIVATEMESTECHNIC:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_ACTIVATEMESTECHNIC");
                    // Replaces any existing socket with a new, unbound one before replying with
                    // RESP_ACTIVATEMESTECHNIC.
                    if (UDPMTSocket != null)
                        UDPMTSocket.Close();
                    UDPMTSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    LogList.Invoke(new LogListDelegate(AddLogList), "Sending RES_ACTIVATEMESTECHNIC");
                    TCPSocket.Send(CommandsClass.MakeCmd(HeadParams.HeadType, (int)eRespCommands.RESP_ACTIVATEMESTECHNIC,
                        "", CommandsClass.GetCmdRespActivateMT(0)));
                    break;
                case (int)eCommands.CMD_MT_ADCREQUEST:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_ADCREQUEST");
                    // This reply goes over UDP to the host's port 1112 with a fixed payload
                    // string.
                    endpoint = new IPEndPoint(UDPRemote.Address, 1112);
                    LogList.Invoke(new LogListDelegate(AddLogList), "Sending RES_ADCREQUEST to UDP port 1112");
                    UDPSocket.SendTo(CommandsClass.MakeCmd(HeadParams.HeadType, (int)eRespCommands.RESP_ADCREQUEST,
                        "", "2 4107   12000 12000 120000 12000 12000 12000 12000 7 "),
                        endpoint);
                    break;
                case (int)eCommands.CMD_MT_ACTIVATERMP:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_ACTIVATERMP with param = "
                        + Encoding.ASCII.GetString(TCPRecvBuf, 11, iDataLen));
                    break;
                case (int)eCommands.CMD_MT_CLOSEMESTECHNIC:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_CLOSEMESTECHNIC");
                    if (UDPMTSocket != null)
                    {
                        UDPMTSocket.Close();
                        UDPMTSocket = null;
                    }
                    break;
                case (int)eCommands.CMD_MT_GETVERSION:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_GETVERSION");
                    LogList.Invoke(new LogListDelegate(AddLogList), "Sending RES_GETVERSION");
                    TCPSocket.Send(CommandsClass.MakeCmd(HeadParams.HeadType, (int)eRespCommands.RESP_GETVERSION,
                        "", CommandsClass.GetCmdRespVersion(HeadParams.iVersion)));
                    break;
                case (int)eCommands.CMD_MT_STARTKEEPALIVE:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_STARTKEEPALIVE");
                    // The payload is split on single spaces and the second token is the pause in
                    // milliseconds; for example, "1 2000" gives 2000. Setting the flag switches
                    // the UDP loop into keepalive mode.
                    sRecv = Encoding.ASCII.GetString(TCPRecvBuf, 11, iDataLen);
                    sSplit = sRecv.Split(' ');
                    iKeepAlivePause = Convert.ToInt32(sSplit[1].Trim());
                    bSendKeepalive = true;
                    LogList.Invoke(new LogListDelegate(AddLogList), "Sending Keep Alive command at " + iKeepAlivePause.ToString() + "ms");
                    break;
                case (int)eCommands.CMD_MT_STOPKEEPALIVE:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_STOPKEEPALIVE");
                    bSendKeepalive = false;
                    break;
                case (int)eCommands.CMD_MT_CONNECTEDHOST:
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received CMD_MT_CONNECTEDHOST");
                    str = Encoding.ASCII.GetString(TCPRecvBuf, 11, iDataLen);
                    LogList.Invoke(new LogListDelegate(AddLogList), str.Trim());
                    break;
                default:
                    // The unknown ID is logged in hex to match the header's encoding.
                    LogList.Invoke(new LogListDelegate(AddLogList), "Received unknown command with code " + iRecvID.ToString("X"));
                    break;
            }

            return iRecvLen;
        }

        /// <summary>
        /// Runs on a socket callback thread. A zero-length read means the peer closed the
        /// connection, so the session ends and the receive is not re-armed.
        /// </summary>
        private void OnRecvTCP(IAsyncResult ar)
        {
            try
            {
                int iLen = TCPSocket.EndReceive(ar);
                if (iLen == 0)
                    TCPThreadEnd.Set();
                else
                {
                    TCPRecvOffset += iLen;
                    TCPRecvSize += iLen;
                    // A single read can hold several frames, so frames are processed until the
                    // buffer is empty, starts without '#', or holds an incomplete frame. For
                    // example, two 16-byte frames in one 32-byte read are processed in turn, and
                    // the next receive writes at offset 0.
                    while (true)
                    {
                        if (TCPRecvBuf[0] != '#')
                        {
                            TCPRecvOffset = 0;
                            TCPRecvSize = 0;
                            break;
                        }
                        else if (TCPRecvSize >= 15)
                        {
                            int iCmdSize = ProcessCommandTCP();
                            TCPRecvSize -= iCmdSize;
                            TCPRecvOffset = TCPRecvSize;
                            if (iCmdSize > 0 && TCPRecvSize > 0)
                                for (int i = 0; i < TCPRecvSize; i++)
                                    TCPRecvBuf[i] = TCPRecvBuf[i + iCmdSize];
                            else
                                break;
                        }
                        else
                            break;
                    }
                    TCPSocket.BeginReceive(TCPRecvBuf, TCPRecvOffset, TCPRecvBuf.Length - TCPRecvSize, SocketFlags.None, new AsyncCallback(OnRecvTCP), null);
                }
            }

            catch (Exception ex)
            {
                // A null socket means the TCP thread's cleanup closed it, so the error is
                // expected.
                if (TCPSocket == null)
                    return;
                LogList.Invoke(new LogListDelegate(AddLogList), ex.Message);
                MessageBox.Show(ex.Message, "Error!!!!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Invoke(new EventHandler(StopButton_Click), this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Copies three head parameters into the dialog and writes them back and saves only on OK.
        /// The colour is not edited here. The menu item is disabled while running.
        /// </summary>
        private void OptionsButton_Click(object sender, EventArgs e)
        {
            OptionsForm opForm = new OptionsForm();
            opForm.eHdType = HeadParams.HeadType;
            opForm.iSQ = HeadParams.iSignalQuality;
            opForm.iVersion = HeadParams.iVersion;
            if (opForm.ShowDialog() == DialogResult.OK)
            {
                HeadParams.HeadType = opForm.eHdType;
                HeadParams.iSignalQuality = opForm.iSQ;
                HeadParams.iVersion = opForm.iVersion;
                SaveSettings();
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox about = new AboutBox();
            about.ShowDialog();
        }

        /// <summary>
        /// Every line is prefixed with CRLF, so the copied text starts with a line break. An empty
        /// log leaves the clipboard unchanged.
        /// </summary>
        private void copyLogToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string text = string.Empty;
            foreach (string str in LogList.Items)
                text += "\r\n" + str;
            if (text != "")
                Clipboard.SetText(text);
        }

        /// <summary>
        /// Close raises FormClosing, which cancels the close while running.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
