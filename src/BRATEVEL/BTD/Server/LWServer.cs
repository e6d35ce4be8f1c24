using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BRATEVEL.BTD.Common;
using BRATEVEL.Common;
using BRATEVEL.XMLClientSettings;

namespace BRATEVEL.BTD.Server
{
    /// <summary>
    /// Client end of the link to the server. A background thread finds the server, connects, logs
    /// in and hands every line received to messageFromServer; the program's message handler then
    /// drives the rest of the exchange through ServerConnectAccepted, ServerConnectComplete,
    /// ServerDisconnect and GoodMessageReceived.
    /// Lines of this class, one comma-separated text line each:
    ///   UDP to the broadcast port    "DISCOVER,&lt;client name&gt;", answered by "SERVER,&lt;server name&gt;"
    ///   TCP, first line sent         "CONNECT,&lt;client name&gt;,&lt;network user name&gt;,&lt;password hash&gt;"
    ///   TCP, before a client close   "DISCONNECT"
    /// </summary>
    public class LWServer
    {
        public enum DisconnectReason { None, ClientLimit, BadUser }

        public const int DefaultBroadcastPort = 10010;
        public const int DefaultConnectionPort = 10011;
        private const int PollIntervalms = 100;

        public ClientNetworkSettings _networkSettings;
        public List<GoodHost> PreviousHosts { get; } = new List<GoodHost>();
        public DisconnectReason disconnectReason = DisconnectReason.None;

        private readonly string _clientName;
        private readonly GenericLogFile _swDebugLogFile;
        private readonly Func<bool> _writeNetworkSettings;
        private readonly Action<string> _messageFromServer;
        private readonly Action _serverDisconnected;
        private readonly Action _restartGetModuleInfos;

        private int _reconnectIntervalms = 5000;
        private int _heartbeatTimeoutms = 15000;
        private IPAddress _discoveryAddress = IPAddress.Broadcast;

        // _linkLock guards the current link and every write to it.
        private readonly object _linkLock = new object();
        private TcpClient _tcpClient;
        private GoodHost _linkHost;
        private long _lastGoodMessageTicks;
        private volatile bool _connected;
        private volatile bool _allowConnect = true;
        private string _lastFailure;

        public LWServer(string clientName, GenericLogFile swDebugLogFile, Func<bool> writeNetworkSettings,
            Action<string> messageFromServer, Action serverDisconnected, Action restartGetModuleInfos)
        {
            _clientName = clientName;
            _swDebugLogFile = swDebugLogFile;
            _writeNetworkSettings = writeNetworkSettings;
            _messageFromServer = messageFromServer;
            _serverDisconnected = serverDisconnected;
            _restartGetModuleInfos = restartGetModuleInfos;
            // Defaults are in place before any settings are read, so a first save writes valid values.
            _networkSettings = new ClientNetworkSettings(DefaultBroadcastPort, DefaultConnectionPort, false, "", "", "");
        }

        /// <summary>
        /// True from the first BTD-CONFIG of a link (ServerConnectComplete) until the link is lost.
        /// </summary>
        public bool Connected { get { return _connected; } }

        /// <summary>
        /// While false the handler thread makes no new connection; a current link stays up.
        /// </summary>
        public bool AllowConnect
        {
            get { return _allowConnect; }
            set { _allowConnect = value; }
        }

        /// <summary>
        /// The host of the current link, logged in or not; null without a link.
        /// </summary>
        internal GoodHost LinkHost { get { return _linkHost; } }

        /// <summary>
        /// The network password is kept and sent only as the Base64 SHA-256 of its UTF-8 bytes.
        /// </summary>
        public static string PasswordHash(string password)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(password)));
            }
        }

        public void ValidateNetworkSettings()
        {
            if (_networkSettings._broadcastPort < 1 || _networkSettings._broadcastPort > 65535)
            {
                _networkSettings._broadcastPort = DefaultBroadcastPort;
            }
            if (_networkSettings._connectionPort < 1 || _networkSettings._connectionPort > 65535)
            {
                _networkSettings._connectionPort = DefaultConnectionPort;
            }
            // The settings file keeps only an empty or a valid address, in its normal form.
            string address = (_networkSettings._specifiedServerAddress ?? "").Trim();
            _networkSettings._specifiedServerAddress = IPAddress.TryParse(address, out IPAddress ipAddress) ? ipAddress.ToString() : "";
            if (_networkSettings._specifiedServerAddress == "")
            {
                _networkSettings._specifyServerAddress = false;
            }
            if (_networkSettings._networkUserName == null)
            {
                _networkSettings._networkUserName = "";
            }
            // The settings file stores the hash as Base64.
            try
            {
                Convert.FromBase64String(_networkSettings._networkPasswordHash);
            }
            catch (Exception)
            {
                _networkSettings._networkPasswordHash = "";
            }
        }

        public void IniReadSettings(IniFile iniFile)
        {
            _reconnectIntervalms = iniFile.ReadInt("Server", "ReconnectIntervalms", _reconnectIntervalms, true);
            _heartbeatTimeoutms = iniFile.ReadInt("Server", "HeartbeatTimeoutms", _heartbeatTimeoutms, true);
            // Discovery goes to the LAN broadcast address unless the ini file names another one,
            // e.g. 127.0.0.1 to find a server on this PC only.
            string address = iniFile.ReadString("Server", "DiscoveryAddress", _discoveryAddress.ToString(), true);
            if (IPAddress.TryParse(address, out IPAddress discoveryAddress))
            {
                _discoveryAddress = discoveryAddress;
            }
            else
            {
                _swDebugLogFile.Write("Invalid server DiscoveryAddress in ini file: " + address, GenericLogFile.ErrorType.Error);
            }
        }

        public void StartServerHandler()
        {
            Thread serverThread = new Thread(ServerHandler) { IsBackground = true, Name = "LWServer" };
            serverThread.Start();
        }

        /// <summary>
        /// Sends one line on the current link; without a link nothing is sent.
        /// </summary>
        public void SendMiscCommand(string command)
        {
            lock (_linkLock)
            {
                if (_tcpClient == null)
                {
                    return;
                }
                try
                {
                    SendLine(_tcpClient, command);
                }
                catch (Exception ex)
                {
                    _swDebugLogFile.Write("Unable to send to server: " + command, ex, GenericLogFile.ErrorType.Error);
                }
            }
        }

        /// <summary>
        /// Closes the link at this end; with sendDisconnectLine the server is told first.
        /// </summary>
        public void DoDisconnect(bool sendDisconnectLine)
        {
            CloseLink(_tcpClient, sendDisconnectLine, "closed by this client");
        }

        /// <summary>
        /// Closes the link the server has refused or ended (CONNECT-REJECT, DISCONNECT).
        /// </summary>
        public void ServerDisconnect(bool sendDisconnectLine)
        {
            CloseLink(_tcpClient, sendDisconnectLine, "ended by the server, reason " + disconnectReason);
        }

        /// <summary>
        /// Any well-formed line restarts the heartbeat timeout.
        /// </summary>
        public void GoodMessageReceived()
        {
            Interlocked.Exchange(ref _lastGoodMessageTicks, DateTime.UtcNow.Ticks);
        }

        /// <summary>
        /// The login was accepted: the host joins PreviousHosts, which is saved when it changes.
        /// </summary>
        public void ServerConnectAccepted()
        {
            GoodHost host = _linkHost;
            if (host == null)
            {
                return;
            }
            _swDebugLogFile.Write("Server login accepted by " + host.Name, GenericLogFile.ErrorType.Debug);
            int i = PreviousHosts.FindIndex(h => h.Name == host.Name && h.BroadcastPort == host.BroadcastPort &&
                h.ConnectionPort == host.ConnectionPort && h.SpecifyServerAddress == host.SpecifyServerAddress &&
                h.SpecifiedServerAddress == host.SpecifiedServerAddress && h.UserName == host.UserName);
            if (i >= 0 && PreviousHosts[i].PasswordHash == host.PasswordHash)
            {
                return;
            }
            if (i >= 0)
            {
                PreviousHosts.RemoveAt(i);
            }
            PreviousHosts.Add(host);
            _writeNetworkSettings();
        }

        /// <summary>
        /// The server has sent the BTD configuration. The first time on a link the link counts as
        /// connected and the module information is fetched afresh.
        /// </summary>
        public void ServerConnectComplete()
        {
            if (_connected || _tcpClient == null)
            {
                return;
            }
            _connected = true;
            _restartGetModuleInfos();
            _swDebugLogFile.Write("Server connection complete", GenericLogFile.ErrorType.Debug);
        }

        /// <summary>
        /// Used by the settings dialog: stores and saves new settings and, when they differ, drops
        /// the link so that the handler thread reconnects with them.
        /// </summary>
        internal bool ChangeNetworkSettings(ClientNetworkSettings networkSettings)
        {
            bool changed = !networkSettings.Equals(_networkSettings);
            _networkSettings = networkSettings;
            ValidateNetworkSettings();
            bool saved = _writeNetworkSettings();
            if (changed)
            {
                DoDisconnect(true);
            }
            return saved;
        }

        private void ServerHandler()
        {
            while (true)
            {
                try
                {
                    if (_allowConnect && _tcpClient == null)
                    {
                        TcpClient tcpClient = ConnectToServer(out string loginLine);
                        if (tcpClient != null)
                        {
                            RunLink(tcpClient, loginLine);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _swDebugLogFile.Write("Server handler error", ex, GenericLogFile.ErrorType.Error);
                }
                Thread.Sleep(_reconnectIntervalms);
            }
        }

        private TcpClient ConnectToServer(out string loginLine)
        {
            ClientNetworkSettings settings = _networkSettings;
            loginLine = "CONNECT," + _clientName + "," + settings._networkUserName + "," + settings._networkPasswordHash;
            IPAddress address;
            string hostName;
            if (settings._specifyServerAddress)
            {
                address = IPAddress.Parse(settings._specifiedServerAddress);
                hostName = settings._specifiedServerAddress;
            }
            else if (!DiscoverServer(settings._broadcastPort, out address, out hostName))
            {
                return null;
            }
            TcpClient tcpClient = new TcpClient(address.AddressFamily);
            try
            {
                tcpClient.Connect(address, settings._connectionPort);
            }
            catch (SocketException ex)
            {
                tcpClient.Close();
                LogFailure("Unable to connect to server " + address + ":" + settings._connectionPort + ": " + ex.Message);
                return null;
            }
            lock (_linkLock)
            {
                if (!_allowConnect)
                {
                    tcpClient.Close();
                    return null;
                }
                _tcpClient = tcpClient;
                _linkHost = new GoodHost(hostName, settings._broadcastPort, settings._connectionPort, settings._specifyServerAddress,
                    settings._specifiedServerAddress, settings._networkUserName, settings._networkPasswordHash);
                // The heartbeat timeout runs from the moment of connection.
                GoodMessageReceived();
            }
            _lastFailure = null;
            _swDebugLogFile.Write("Connected to server " + hostName + " (" + address + "), logging in as " + settings._networkUserName, GenericLogFile.ErrorType.Debug);
            return tcpClient;
        }

        /// <summary>
        /// Asks for a server on the broadcast port and takes the first answer that comes within the
        /// reconnect interval.
        /// </summary>
        private bool DiscoverServer(int broadcastPort, out IPAddress address, out string hostName)
        {
            address = null;
            hostName = null;
            try
            {
                using (UdpClient udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
                {
                    udpClient.EnableBroadcast = true;
                    udpClient.Client.ReceiveTimeout = _reconnectIntervalms;
                    byte[] request = Encoding.UTF8.GetBytes("DISCOVER," + _clientName);
                    udpClient.Send(request, request.Length, new IPEndPoint(_discoveryAddress, broadcastPort));
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    string[] fields = Encoding.UTF8.GetString(udpClient.Receive(ref from)).Trim().Split(',');
                    if (fields.Length == 2 && fields[0] == "SERVER")
                    {
                        address = from.Address;
                        hostName = fields[1];
                        return true;
                    }
                }
            }
            catch (SocketException)
            {
            }
            LogFailure("No server answered discovery at " + _discoveryAddress + ":" + broadcastPort);
            return false;
        }

        private void RunLink(TcpClient tcpClient, string loginLine)
        {
            string reason;
            try
            {
                SendLine(tcpClient, loginLine);
                reason = ReceiveLines(tcpClient);
            }
            catch (Exception ex)
            {
                reason = ex.Message;
            }
            CloseLink(tcpClient, false, reason);
        }

        /// <summary>
        /// Hands on each line until the link is closed at either end or the heartbeat times out;
        /// returns why the link ended.
        /// </summary>
        private string ReceiveLines(TcpClient tcpClient)
        {
            Socket socket = tcpClient.Client;
            Decoder decoder = Encoding.UTF8.GetDecoder();
            byte[] bytes = new byte[4096];
            char[] chars = new char[4096];
            StringBuilder line = new StringBuilder();
            while (_tcpClient == tcpClient)
            {
                if (DateTime.UtcNow.Ticks - Interlocked.Read(ref _lastGoodMessageTicks) > _heartbeatTimeoutms * TimeSpan.TicksPerMillisecond)
                {
                    return "no message within the heartbeat timeout";
                }
                if (!socket.Poll(PollIntervalms * 1000, SelectMode.SelectRead))
                {
                    continue;
                }
                int n = socket.Receive(bytes);
                if (n == 0)
                {
                    return "closed by the server";
                }
                int nChars = decoder.GetChars(bytes, 0, n, chars, 0);
                for (int i = 0; i < nChars; i++)
                {
                    if (chars[i] != '\n')
                    {
                        line.Append(chars[i]);
                        continue;
                    }
                    string message = line.ToString().TrimEnd('\r');
                    line.Clear();
                    if (message != "")
                    {
                        _messageFromServer(message);
                    }
                }
            }
            return "closed by this client";
        }

        /// <summary>
        /// Ends the given link if it is still the current one, and reports the loss.
        /// </summary>
        private void CloseLink(TcpClient tcpClient, bool sendDisconnectLine, string reason)
        {
            lock (_linkLock)
            {
                if (tcpClient == null || _tcpClient != tcpClient)
                {
                    return;
                }
                _connected = false;
                _tcpClient = null;
                _linkHost = null;
                if (sendDisconnectLine)
                {
                    try
                    {
                        SendLine(tcpClient, "DISCONNECT");
                    }
                    catch (Exception ex)
                    {
                        _swDebugLogFile.Write("Unable to send disconnect to server", ex, GenericLogFile.ErrorType.Error);
                    }
                }
                tcpClient.Close();
            }
            _swDebugLogFile.Write("Server link lost: " + reason, GenericLogFile.ErrorType.Debug);
            // Outside the lock: the program's callback waits for the UI thread.
            _serverDisconnected();
        }

        private void SendLine(TcpClient tcpClient, string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
            lock (_linkLock)
            {
                tcpClient.GetStream().Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// A failure to reach the server is logged once, not at every retry.
        /// </summary>
        private void LogFailure(string failure)
        {
            if (failure != _lastFailure)
            {
                _swDebugLogFile.Write(failure, GenericLogFile.ErrorType.Debug);
                _lastFailure = failure;
            }
        }
    }
}
