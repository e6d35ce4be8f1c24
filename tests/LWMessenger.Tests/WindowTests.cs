using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using BRATEVEL.BTD.Server;
using BRATEVEL.XMLClientSettings;
using Xunit;

namespace LW_Messenger.Tests
{
    public class WindowTests
    {
        const int GWL_EX_STYLE = -20, WS_EX_TOOLWINDOW = 0x80;

        [Fact]
        public void MinimisingHidesInTheTrayAndAClickOnTheIconRestores()
        {
            AppDriver.WindowManager();
            using (AppDriver app = AppDriver.FirstRun())
            {
                NotifyIcon icon = app.Get<NotifyIcon>("AppNotifyIcon");
                Func<int> exStyle = () => app.Ui(() => (int)LWMessenger.GetWindowLong(app.App.Handle, GWL_EX_STYLE));
                app.Ui(() => app.App.WindowState = FormWindowState.Minimized);
                app.Until(() => icon.Visible);
                Assert.False(app.Ui(() => app.App.ShowInTaskbar));
                Assert.Equal(WS_EX_TOOLWINDOW, exStyle() & WS_EX_TOOLWINDOW);

                app.Ui(() => AppDriver.Call(icon, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
                app.Until(() => !icon.Visible);
                Assert.Equal(FormWindowState.Normal, app.Ui(() => app.App.WindowState));
                Assert.True(app.Ui(() => app.App.ShowInTaskbar && app.App.Visible));
                Assert.Equal(0, exStyle() & WS_EX_TOOLWINDOW);
                Assert.Empty(app.Unanswered);
            }
        }

        [Fact]
        public void ClosingAsksFirstAndTellsTheServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var seen = new List<string>();
                using (AppDriver app = AppDriver.FirstRun("ReconnectIntervalms=200\nHeartbeatTimeoutms=60000\n"))
                {
                    // The server is named in the network settings, as File -> Network does.
                    app.Get<LWServer>("_lWServer")._networkSettings = new ClientNetworkSettings(LWServer.DefaultBroadcastPort,
                        ((IPEndPoint)listener.LocalEndpoint).Port, true, "127.0.0.1", "operator", LWServer.PasswordHash("secret"));
                    Task<TcpClient> accept = listener.AcceptTcpClientAsync();
                    Assert.True(accept.Wait(10000), "no connection");
                    var reader = new StreamReader(accept.Result.GetStream());
                    accept.Result.GetStream().ReadTimeout = 10000;
                    Assert.StartsWith("CONNECT,MESSENGER,operator,", reader.ReadLine());

                    app.Answer(AppDriver.Box("No SMS or EMail messages will be sent", DialogResult.Cancel, seen));
                    app.Ui(() => app.App.Close());
                    Assert.Single(seen);
                    Assert.False(app.App.IsDisposed);

                    app.Answer(AppDriver.Box("No SMS or EMail messages will be sent", DialogResult.OK, seen));
                    app.Ui(() => app.App.Close());
                    Assert.Equal(2, seen.Count);
                    Assert.True(app.App.IsDisposed);
                    Assert.Equal("DISCONNECT", reader.ReadLine());
                    Assert.Null(reader.ReadLine());
                    Assert.Empty(app.Unanswered);
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
