/*
 * Checks the main window's own behaviour. Minimising sends it to the tray, and a click on the icon
 * or a fault restores it. After a later start, admin mode shows the log tabs' controls inside the
 * window and the activity log exports. Closing asks for confirmation and then tells the server.
 * The server side is either the BtdStandIn or a bare TcpListener that plays the server on the
 * loopback address. Settings strings passed to FirstRun shorten the reconnect interval and
 * lengthen the heartbeat timeout, so that every server login can be counted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;
using BRATEVEL.BTD.Server;
using BRATEVEL.XMLClientSettings;
using Xunit;

namespace LW_Messenger.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// These are Win32 values for GetWindowLong: -20 reads the extended style, and the 0x80 bit
        /// marks a tool window, which is kept off the taskbar.
        /// </summary>
        const int GWL_EX_STYLE = -20, WS_EX_TOOLWINDOW = 0x80;

        /// <summary>
        /// Minimised, the window lives in the tray; a click on the icon, or a fault with Popup Message on Fault ticked,
        /// brings it back. The start-up ran once all the while: one "Application Started", one login at the server.
        /// </summary>
        [Fact]
        public void MinimisingHidesInTheTrayAndTheIconOrAFaultRestoresWithoutStartingAgain()
        {
            AppDriver.WindowManager();
            using (BtdStandIn server = new BtdStandIn())
            // A heartbeat timeout long enough that a busy machine's slow minimise does not end the link: every login
            // counted below is then a start-up's.
            using (AppDriver app = AppDriver.FirstRun("ReconnectIntervalms=300\nHeartbeatTimeoutms=60000\n"))
            {
                // The test waits for the link before minimising, so the later "btd off" meets a
                // connected client.
                Detector.Connect(app, server);
                app.Until(() => Detector.Connected(app));
                NotifyIcon icon = app.Get<NotifyIcon>("AppNotifyIcon");
                Func<int> exStyle = () => app.Ui(() => (int)LWMessenger.GetWindowLong(app.App.Handle, GWL_EX_STYLE));
                // Minimised means the tray icon has appeared, the taskbar button is hidden and the
                // tool-window bit is set; restored checks the reverse.
                Action minimise = () =>
                {
                    app.Ui(() => app.App.WindowState = FormWindowState.Minimized);
                    app.Until(() => icon.Visible);
                    Assert.False(app.Ui(() => app.App.ShowInTaskbar));
                    Assert.Equal(WS_EX_TOOLWINDOW, exStyle() & WS_EX_TOOLWINDOW);
                };
                Action restored = () =>
                {
                    app.Until(() => !icon.Visible);
                    Assert.Equal(FormWindowState.Normal, app.Ui(() => app.App.WindowState));
                    Assert.True(app.Ui(() => app.App.ShowInTaskbar && app.App.Visible));
                    Assert.Equal(0, exStyle() & WS_EX_TOOLWINDOW);
                };

                minimise();
                // Raises a left single click on the tray icon through its OnMouseClick method, on
                // the UI thread.
                app.Ui(() => AppDriver.Call(icon, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
                restored();

                // Ticking Popup Message on Fault is the condition under which the fault sent next
                // brings the window back.
                app.Click("PopupMessageOnFaultCheckBox");
                minimise();
                server.Send("btd off");
                restored();

                // With a 300 ms reconnect interval, 1.5 s gives about five chances for a stray
                // reconnect to show up as a second "logged in".
                System.Threading.Thread.Sleep(1500);
                Assert.Equal(1, server.Count("logged in"));
                Assert.Equal(0, server.Count("refused"));
                // A count of one means no restore ran the start-up again.
                Assert.Equal(1, AppDriver.StartsLogged(AppDriver.DataFolder));
                Assert.Empty(app.Unanswered);
            }
        }

        /// <summary>A later start opens collapsed; admin mode brings every log tab's bottom row back inside the window.</summary>
        [Fact]
        public void AdminModeAfterALaterStartShowsTheLogButtonsInsideTheWindow()
        {
            // The first run is created and disposed so that the Start below is a later start with
            // the saved settings.
            AppDriver.FirstRun().Dispose();
            using (AppDriver app = new AppDriver().Start())
            {
                app.Answer(AppDriver.Login("Admin", AppDriver.FirstPassword));
                app.Click("AdminModeButton");
                Assert.True(app.Get<bool>("adminMode"));
                foreach (string control in new[] { "ClearActivityLogButton", "ExportActivityLogToFileButton", "FloatingActivityLogToFrontButton",
                                                   "CloseFloatingActivityLogButton", "ClearSwDebugLogButton", "ExportSwDebugLogToFileButton",
                                                   "FloatingSwDebugToFrontButton", "CloseFloatingSwDebugLogButton", "FreezeTextBoxUpdateSwDebugLogCheckBox" })
                {
                    app.Show(control);
                    // Both rectangles are taken in screen coordinates, so a control nested in tab
                    // pages is compared fairly with the window's client area.
                    Rectangle window = app.Ui(() => app.App.RectangleToScreen(app.App.ClientRectangle));
                    Rectangle shown = app.Ui(() => app.Get<Control>(control).Parent.RectangleToScreen(app.Get<Control>(control).Bounds));
                    Assert.True(window.Contains(shown), control + " at " + shown + " outside the window's " + window);
                }

                string export = Path.Combine(AppDriver.DataFolder, "export.log");
                // The export first asks for a file and then for a date range, which is accepted as
                // the dialog opens.
                app.Answer(AppDriver.FileDialog(export)).Answer(AppDriver.Ok<SelectDateRange>(d => { }));
                app.Click("ExportActivityLogToFileButton");
                Assert.Contains("Application Started", File.ReadAllText(export));
                Assert.Empty(app.Unanswered);
            }
        }

        [Fact]
        public void ClosingAsksFirstAndTellsTheServer()
        {
            // Port 0 lets the system pick a free port; the real port is read back from
            // LocalEndpoint for the network settings.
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
                    // Waits up to 10 s for the messenger to connect; the read timeout keeps each
                    // ReadLine from hanging for longer than that.
                    Assert.True(accept.Wait(10000), "no connection");
                    var reader = new StreamReader(accept.Result.GetStream());
                    accept.Result.GetStream().ReadTimeout = 10000;
                    // The first line sent names the client type and the operator user from the
                    // network settings.
                    Assert.StartsWith("CONNECT,MESSENGER,operator,", reader.ReadLine());

                    // Cancelling the confirmation must keep the form alive, and seen records that
                    // the box was shown once.
                    app.Answer(AppDriver.Box("No SMS or EMail messages will be sent", DialogResult.Cancel, seen));
                    app.Ui(() => app.App.Close());
                    Assert.Single(seen);
                    Assert.False(app.App.IsDisposed);

                    app.Answer(AppDriver.Box("No SMS or EMail messages will be sent", DialogResult.OK, seen));
                    app.Ui(() => app.App.Close());
                    Assert.Equal(2, seen.Count);
                    Assert.True(app.App.IsDisposed);
                    // After DISCONNECT the next read returns null, meaning the messenger closed
                    // its end of the connection.
                    Assert.Equal("DISCONNECT", reader.ReadLine());
                    Assert.Null(reader.ReadLine());
                    Assert.Empty(app.Unanswered);
                }
            }
            finally
            {
                // The listener is stopped even when an assertion inside throws.
                listener.Stop();
            }
        }
    }
}
