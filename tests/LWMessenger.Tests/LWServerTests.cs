/*
 * Runs LWServer, the link to the server, against a loopback TCP listener that the test answers by
 * hand, with a UDP socket for discovery. The constructor writes a short .ini with a 200 ms
 * reconnect interval and a 3 s heartbeat timeout, builds a silent log, and gives LWServer
 * callbacks that record "saved", "disconnected" and "restart" in events. Server lines reach OnLine
 * and then received. Expect reads either queue with a 5-second limit, so the order of the Expect
 * calls is the order the link must produce.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BRATEVEL.BTD.Common;
using BRATEVEL.BTD.Server;
using BRATEVEL.Common;
using BRATEVEL.XMLClientSettings;
using Xunit;

namespace LW_Messenger.Tests
{
    /// <summary>
    /// LWServer against a loopback listener that plays the server. OnLine plays the program's
    /// MessageHandler for the lines that drive the link.
    /// </summary>
    public class LWServerTests : IDisposable
    {
        /// <summary>
        /// Milliseconds, used for the accept, socket read and queue timeouts.
        /// </summary>
        private const int Wait = 5000;
        /// <summary>
        /// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly BlockingCollection<string> received = new BlockingCollection<string>();
        private readonly BlockingCollection<string> events = new BlockingCollection<string>();
        private readonly string iniPath = Path.GetTempFileName();
        private readonly LWServer server;

        public LWServerTests()
        {
            listener.Start();
            File.WriteAllText(iniPath, "[Server]\r\nReconnectIntervalms=200\r\nHeartbeatTimeoutms=3000\r\nDiscoveryAddress=127.0.0.1\r\n");
            GenericLogFile log = new GenericLogFile
            {
                FileOptions = GenericLogFile.OptionFlags.None,
                ConsoleOptions = GenericLogFile.OptionFlags.None,
                TextBoxOptions = GenericLogFile.OptionFlags.None,
                MessageBoxOptions = GenericLogFile.OptionFlags.None
            };
            // The save callback returns true, so saving a new host counts as done.
            server = new LWServer("MESSENGER", log, () => { events.Add("saved"); return true; }, OnLine,
                () => events.Add("disconnected"), () => events.Add("restart"));
            server.IniReadSettings(new IniFile(iniPath));
            server._networkSettings = new ClientNetworkSettings(LWServer.DefaultBroadcastPort, ((IPEndPoint)listener.LocalEndpoint).Port,
                true, "127.0.0.1", "operator", LWServer.PasswordHash("secret"));
        }

        public void Dispose()
        {
            // Cleared before the disconnect so the link is not opened again after the test.
            server.AllowConnect = false;
            server.DoDisconnect(false);
            listener.Stop();
            File.Delete(iniPath);
        }

        private void OnLine(string line)
        {
            string[] fields = line.Split(',');
            // Called for every line, which keeps the heartbeat timeout from expiring while lines
            // arrive.
            server.GoodMessageReceived();
            if (fields[0] == "CONNECT-ACCEPT")
            {
                server.ServerConnectAccepted();
            }
            else if (fields[0] == "BTD-CONFIG")
            {
                server.ServerConnectComplete();
            }
            else if (fields[0] == "CONNECT-REJECT")
            {
                server.AllowConnect = false;
                // Any reason other than BAD-USER is taken as ClientLimit.
                server.disconnectReason = fields[1] == "BAD-USER" ? LWServer.DisconnectReason.BadUser : LWServer.DisconnectReason.ClientLimit;
                // AllowConnect is already cleared, so the link stays down;
                // RejectedLoginEndsTheLinkForGood checks this.
                server.ServerDisconnect(false);
            }
            received.Add(line);
        }

        private TcpClient AcceptLogin(out StreamReader reader)
        {
            Task<TcpClient> accept = listener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(Wait), "no connection");
            accept.Result.GetStream().ReadTimeout = Wait;
            reader = new StreamReader(accept.Result.GetStream());
            // The first line on every link must be the login: CONNECT, client name, user, password
            // hash.
            Assert.Equal("CONNECT,MESSENGER,operator," + LWServer.PasswordHash("secret"), reader.ReadLine());
            return accept.Result;
        }

        private static void Send(TcpClient client, string lines)
        {
            // No line ending is added; callers include "\r\n" or "\n" themselves.
            byte[] bytes = Encoding.ASCII.GetBytes(lines);
            client.GetStream().Write(bytes, 0, bytes.Length);
        }

        private static void Expect(BlockingCollection<string> from, string item)
        {
            // The failure message names the item that never arrived.
            Assert.True(from.TryTake(out string got, Wait), "expected " + item);
            Assert.Equal(item, got);
        }

        [Fact]
        public void DiscoveryLoginDispatchAndDisconnectLine()
        {
            using (UdpClient udpServer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // Switches to discovery: the DISCOVER datagram goes to this UDP socket's port, and
                // the .ini's DiscoveryAddress keeps it on loopback.
                server._networkSettings._specifyServerAddress = false;
                server._networkSettings._broadcastPort = ((IPEndPoint)udpServer.Client.LocalEndPoint).Port;
                server.StartServerHandler();
                udpServer.Client.ReceiveTimeout = Wait;
                IPEndPoint from = null;
                Assert.Equal("DISCOVER,MESSENGER", Encoding.ASCII.GetString(udpServer.Receive(ref from)));
                byte[] answer = Encoding.ASCII.GetBytes("SERVER,TestServer");
                // Answering with a server name lets LWServer go on to the TCP listener.
                udpServer.Send(answer, answer.Length, from);
            }
            TcpClient link = AcceptLogin(out StreamReader reader);
            // "HEARTBEAT" is split over two writes and the endings mix CRLF and LF, so lines must
            // be joined across reads.
            Send(link, "CONNECT-ACCEPT\r\nBTD-CONFIG,True\r\nHEART");
            Send(link, "BEAT\n");
            Expect(received, "CONNECT-ACCEPT");
            Expect(received, "BTD-CONFIG,True");
            Expect(received, "HEARTBEAT");
            // A host found by discovery is saved before the module restart.
            Expect(events, "saved");
            Expect(events, "restart");
            Assert.True(server.Connected);
            Assert.Equal("TestServer", Assert.Single(server.PreviousHosts).Name);

            server.SendMiscCommand("MODULE-INFO,0");
            Assert.Equal("MODULE-INFO,0", reader.ReadLine());
            server.AllowConnect = false;
            // A disconnect with true sends DISCONNECT and then closes, so the next read returns
            // null.
            server.DoDisconnect(true);
            Assert.Equal("DISCONNECT", reader.ReadLine());
            Assert.Null(reader.ReadLine());
            Expect(events, "disconnected");
            Assert.False(server.Connected);
        }

        [Theory]
        [InlineData("BAD-USER", LWServer.DisconnectReason.BadUser)]
        [InlineData("MAX-CLIENTS", LWServer.DisconnectReason.ClientLimit)]
        public void RejectedLoginEndsTheLinkForGood(string reason, LWServer.DisconnectReason expected)
        {
            server.StartServerHandler();
            TcpClient link = AcceptLogin(out StreamReader reader);
            Send(link, "CONNECT-REJECT," + reason + "\r\n");
            Expect(received, "CONNECT-REJECT," + reason);
            Expect(events, "disconnected");
            Assert.Null(reader.ReadLine());
            Assert.Equal(expected, server.disconnectReason);
            Assert.False(server.Connected);
            // A rejected login saves no host.
            Assert.Empty(server.PreviousHosts);
            // Waits three reconnect intervals; no new connection may be waiting.
            Thread.Sleep(600);
            Assert.False(listener.Pending());
        }

        [Fact]
        public void LostLinksAreReportedAndReconnected()
        {
            server.StartServerHandler();
            TcpClient link = AcceptLogin(out StreamReader reader);
            Send(link, "CONNECT-ACCEPT\r\nBTD-CONFIG,True\r\n");
            Expect(events, "saved");
            Expect(events, "restart");
            // Silence past the heartbeat timeout is a lost link.
            Expect(events, "disconnected");
            Assert.False(server.Connected);
            Assert.Null(reader.ReadLine());

            // The server drops the next link.
            AcceptLogin(out reader).Close();
            // The dropped link is reported as another disconnect.
            Expect(events, "disconnected");

            // A new link restarts the module information again; the known host is not saved again.
            link = AcceptLogin(out reader);
            Send(link, "CONNECT-ACCEPT\r\nBTD-CONFIG,True\r\n");
            Expect(events, "restart");
            Assert.True(server.Connected);
            // The host saved on the first link is not added again.
            Assert.Single(server.PreviousHosts);
        }
    }
}
