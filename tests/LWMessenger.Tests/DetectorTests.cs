/*
 * Runs the messenger program through AppDriver against a separate server process that each test
 * starts on loopback ports. The tests change that server's state by writing commands to its
 * standard input, and they observe it by counting matching lines in its redirected output.
 * Detector holds the steps the tests share: filling in File → Network, waiting for the module-info
 * cycle, reading a lamp's colour from one pixel, and answering dialogs. DetectorTests covers
 * login, refusal, reconnecting, lamps and labels, overrides, module info, the activation code,
 * popups, log rolling and the encrypted database rewrite. MessageHandlerTests feeds single lines
 * to the message handler of one shared program whose connecting is switched off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using BRATEVEL.BTD.Common;
using BRATEVEL.BTD.NetworkSettings;
using BRATEVEL.BTD.Server;
using Xunit;

namespace LW_Messenger.Tests
{
    /// <summary>
    /// The stand-in server (stubs/BTDServer, built by the solution) on free loopback ports, its detector state driven
    /// through its standard input as its operator would.
    /// </summary>
    public sealed class BtdStandIn : IDisposable
    {
        /// <summary>
        /// These are passed to the server on its command line and are also the defaults that
        /// Connect types into the dialog, so a login with the defaults is accepted and a different
        /// password is refused.
        /// </summary>
        public const string User = "operator", Password = "netpass1";
        /// <summary>
        /// The TCP port given to the server as --port and typed into the dialog's port box; it is
        /// fixed when the object is built, before the process starts.
        /// </summary>
        public readonly int Port = StandIns.FreePort();
        readonly Process process;
        /// <summary>
        /// Every line the process has written, in order. The output event adds to it from another
        /// thread, so each read and write takes the lock.
        /// </summary>
        readonly List<string> output = new List<string>();
        /// <summary>
        /// The first Dispose sets this, so a second call does nothing. This happens when a test
        /// disposes the server itself inside its using block.
        /// </summary>
        bool stopped;

        public BtdStandIn(string options = "")
        {
            // The folder holding the test assembly, from which the two candidate locations of the
            // server DLL are built.
            string bin = Path.GetDirectoryName(new Uri(typeof(BtdStandIn).Assembly.CodeBase).LocalPath);
            // Picks the first of the two paths that exists, or null when neither does.
            string dll = new[] { Path.Combine(bin, "..", "..", "BTDServer", "debug", "BTDServer.dll"),
                                 Path.Combine(bin, "..", "..", "..", "..", "..", "stubs", "BTDServer", "bin", "Debug", "net10.0", "BTDServer.dll") }
                .FirstOrDefault(File.Exists);
            // Fails with a plain message instead of letting dotnet start with a missing DLL.
            Assert.True(dll != null, "BTDServer.dll not built");
            int broadcastPort;
            // Binding to port 0 lets the system pick a free UDP port. The socket is closed
            // straight away and only its number is passed on as --broadcast-port.
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // The chosen port number is read from the bound local endpoint.
                broadcastPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            }
            // Heartbeat and status intervals of 1 make the server send each once a second, which
            // the tests' one- to two-second waits rely on. Input is redirected so Send works and
            // output is redirected so lines can be counted. Extra options come last.
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --user {User} --password {Password} --port {Port} " +
                                                                   $"--broadcast-port {broadcastPort} --heartbeat 1 --status 1 {options}")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // e.Data is null when the stream ends; an empty string is stored instead so Contains
            // never sees null.
            process.OutputDataReceived += (s, e) => { lock (output) { output.Add(e.Data ?? ""); } };
            // Starts the asynchronous reads that raise OutputDataReceived.
            process.BeginOutputReadLine();
            // The constructor returns only once the server has logged this prompt, so a test's
            // first command or connection comes after start-up.
            WaitFor("Type help.");
        }

        public void Send(string command)
        {
            // One command per line, as typed at a console. Its effect shows only in the output log
            // or in the program.
            process.StandardInput.WriteLine(command);
        }

        /// <summary>Waits for the n-th line of the server's log that holds the text.</summary>
        public void WaitFor(string text, int n = 1)
        {
            // A 15-second deadline, checked on each pass that has found too few lines.
            DateTime end = DateTime.Now.AddSeconds(15);
            // Counts every matching line since start, not only new ones. Waiting for a second
            // occurrence therefore needs n = 2, as in the reconnect test.
            while (Count(text) < n)
            {
                // Throws out of the wait with the awaited text in the message once the deadline
                // passes.
                Assert.True(DateTime.Now < end, "stand-in server never logged " + text);
                System.Threading.Thread.Sleep(50);
            }
        }

        public int Count(string text)
        {
            lock (output)
            {
                // A substring match, so "logged in" also counts "logged in as operator".
                return output.Count(l => l.Contains(text));
            }
        }

        public void Dispose()
        {
            if (stopped)
            {
                return;
            }
            stopped = true;
            // Asks the server to exit by itself. If it is still running after 5 s it is killed, so
            // it does not outlive the test.
            Send("quit");
            if (!process.WaitForExit(5000))
            {
                process.Kill();
            }
            process.Dispose();
        }
    }

    /// <summary>The program against the stand-in server, with short heartbeat and reconnect times.</summary>
    public static class Detector
    {
        /// <summary>
        /// Prepended to every start: a 300 ms reconnect interval and a 4 s heartbeat timeout, so
        /// reconnects and drops happen within the tests' waits.
        /// </summary>
        public const string Ini = "ReconnectIntervalms=300\nHeartbeatTimeoutms=4000\n";

        public static AppDriver Start(string ini = "")
        {
            // Text from the test goes after these keys, so a section header such as "[Activity Log
            // File]" in it begins a new section.
            return AppDriver.FirstRun(Ini + ini);
        }

        /// <summary>File → Network as a user fills it in: the server's address and port, the network user and password.</summary>
        public static void Connect(AppDriver app, BtdStandIn server, string user = BtdStandIn.User, string password = BtdStandIn.Password)
        {
            // The answer is registered before the click because the dialog opens modally from it.
            // The Ok helper fills in the fields and closes the dialog with OK.
            app.Answer(AppDriver.Ok<NetworkSettingsDialog>(f =>
            {
                ((NumericUpDown)AppDriver.Get(f, "ConnectionPortNumericUpDown")).Value = server.Port;
                ((CheckBox)AppDriver.Get(f, "SpecifyServerAddressCheckBox")).Checked = true;
                ((TextBox)AppDriver.Get(f, "ServerAddressTextBox")).Text = "127.0.0.1";
                ((TextBox)AppDriver.Get(f, "NetworkUserNameTextBox")).Text = user;
                ((TextBox)AppDriver.Get(f, "NetworkPasswordTextBox")).Text = password;
            }));
            app.Click("FileNetworkToolStripMenuItem");
        }

        public static bool Connected(AppDriver app)
        {
            // Two flags must both hold: the server object's Connected and the form's BTDConnected
            // field.
            return app.Get<LWServer>("_lWServer").Connected && app.Get<bool>("BTDConnected");
        }

        /// <summary>Connects, waits for the first MODULE-INFO cycle, then sets the state behind the licence by its own call.</summary>
        public static void ConnectActivated(AppDriver app, BtdStandIn server)
        {
            Connect(app, server);
            Activate(app);
        }

        public static void Activate(AppDriver app)
        {
            // Waits until the link is up and the form's module-info counter has reached 2 with no
            // reply pending. The check runs on the UI thread, so the two fields are read together.
            app.Until(() => Connected(app) && app.Ui(() => app.Get<int>("nextModuleInfoToGet") == 2 && !app.Get<bool>("nextModuleInfoReplyPending")));
            // Sets the licence flag on the form directly on the UI thread, with no activation code
            // entered.
            app.Ui(() => app.Set("LicenceActivated", true));
        }

        /// <summary>The lamp's colours over two ticks, in order of name: "Grey Red" while it flashes red.</summary>
        public static string Colours(AppDriver app, string lamp)
        {
            // SortedSet drops repeats and orders the names, so a red flash gives "Grey Red"
            // whichever colour was seen first.
            SortedSet<string> seen = new SortedSet<string>();
            // Sampling every 100 ms for 2.2 s spans more than two one-second ticks, so both phases
            // of a flash are caught.
            for (DateTime end = DateTime.Now.AddSeconds(2.2); DateTime.Now < end; System.Threading.Thread.Sleep(100))
            {
                seen.Add(Lamp(app, lamp));
            }
            return string.Join(" ", seen);
        }

        /// <summary>Starts a state, sees the lamp flash in the colour, then ends the state and sees the lamp stay steady.</summary>
        public static void Flashes(AppDriver app, string lamp, string colour, Action on, Action off, string steady = "Grey")
        {
            on();
            // Waiting for colour, then grey, then colour again, each within 3 s, shows that the
            // lamp alternates rather than holding one colour.
            foreach (string c in new[] { colour, "Grey", colour })
            {
                app.Until(() => Lamp(app, lamp) == c, 3000);
            }
            off();
            // Waits for the given steady colour: Grey by default, Green for the BTD lamp.
            app.Until(() => Lamp(app, lamp) == steady);
            // After more than one tick the colour is checked again, so a steady lamp is not
            // mistaken for a pause inside a flash.
            System.Threading.Thread.Sleep(1200);
            Assert.Equal(steady, Lamp(app, lamp));
        }

        /// <summary>
        /// Help → About. Under the test host Assembly.GetEntryAssembly() is null (xunit's own AppDomain), so About_Load stops at
        /// its FileVersionInfo line; the handler keeps Mono from closing the program on that, and the MODULE-INFO replies then
        /// fill the box through ModuleInfoUpdated as in the program.
        /// </summary>
        public static void ShowAbout(AppDriver app)
        {
            List<Exception> errors = new List<Exception>();
            // Collects exceptions that the Windows Forms loop passes to
            // Application.ThreadException while the About box is open.
            System.Threading.ThreadExceptionEventHandler handler = (s, e) => errors.Add(e.Exception);
            Application.ThreadException += handler;
            try
            {
                // The box is modal, so the handler stays attached for as long as it is open.
                app.Click("HelpAboutToolStripMenuItem");
            }
            finally
            {
                // Removed in finally so that a failing click does not leave it attached for later
                // tests.
                Application.ThreadException -= handler;
            }
            // Each collected exception must come through About_Load; an empty list also passes.
            Assert.All(errors, e => Assert.Contains("About_Load", e.StackTrace));
        }

        /// <summary>The server version, BTD version and BTD serial number the About box shows.</summary>
        public static string[] AboutModules(Form about)
        {
            // The order is server version, BTD version, then serial number, and the tests compare
            // whole arrays in that order.
            return new[] { "ServerVersionValueLabel", "BTDVersionValueLabel", "BTDSerialNumberValueLabel" }
                .Select(l => ((Label)AppDriver.Get(about, l)).Text).ToArray();
        }

        /// <summary>Adds a recipient as Add Recipient does once its dialog is filled in: written to the database and listed.</summary>
        public static Recipient AddRecipient(AppDriver app, string name, Action<Recipient> set)
        {
            return app.Ui(() =>
            {
                // Created with the form's debug log file and with TimeControl off; the caller's
                // action then sets the remaining fields.
                Recipient r = new Recipient(app.Get<GenericLogFile>("_swDebugLogFile")) { RecipientName = name, TimeControl = false };
                set(r);
                // The test stops here if writing the row to the database fails.
                Assert.True(r.DBWriteEncrypted(false));
                // The private method is called by name. Its item is tagged with the recipient, so
                // the list can later be read back as Recipient objects, as the rewrite test does
                // after a restart.
                ListViewItem item = (ListViewItem)app.Call("SetRecipientListViewItem", r);
                item.Tag = r;
                app.Get<ListView>("RecipientsListView").Items.Add(item);
                return r;
            });
        }

        /// <summary>The link state and last disconnect reason that File → Network shows; the dialog is then cancelled.</summary>
        public static string NetworkDialog(AppDriver app)
        {
            // Set by the answer while the dialog is open and read once Click has returned.
            string shown = null;
            app.Answer(AppDriver.Dialog<NetworkSettingsDialog>(d => shown = ((Label)AppDriver.Get(d, "StatusValueLabel")).Text + " / " +
                                                                             ((Label)AppDriver.Get(d, "DisconnectReasonValueLabel")).Text, DialogResult.Cancel));
            app.Click("FileNetworkToolStripMenuItem");
            return shown;
        }

        public static string Text(AppDriver app, string control)
        {
            // Control text is read on the UI thread.
            return app.Ui(() => app.Get<Control>(control).Text);
        }

        /// <summary>The lamp's colour: Red, Green, Yellow or Grey.</summary>
        public static string Lamp(AppDriver app, string pictureBox)
        {
            // Reads pixel (8, 8) of the box's current image on the UI thread, since the form's
            // timer swaps that image.
            Color c = app.Ui(() => ((Bitmap)app.Get<PictureBox>(pictureBox).Image).GetPixel(8, 8));
            // Compares the pixel with the same pixel of each "Lamp…On" resource bitmap, reached by
            // reflection on the program's resources type. The first match wins, and First throws
            // when none matches, which fails the test.
            return new[] { "Red", "Green", "Yellow", "Grey" }.First(n =>
                ((Bitmap)AppDriver.Get(typeof(LWMessenger).Assembly.GetType("LW_Messenger.Properties.Resources"), "Lamp" + n + "On")).GetPixel(8, 8) == c);
        }
    }

    public class DetectorTests
    {
        [Fact]
        public void FileNetworkLogsInAndMovesTheLinkToANewAddress()
        {
            using (BtdStandIn first = new BtdStandIn())
            using (BtdStandIn second = new BtdStandIn())
            using (AppDriver app = Detector.Start())
            {
                // Connects to the first server through the dialog, then waits for the link, the
                // server's login line and a green lamp.
                Detector.Connect(app, first);
                app.Until(() => Detector.Connected(app));
                first.WaitFor("logged in as " + BtdStandIn.User);
                app.Until(() => Detector.Lamp(app, "ConnectionPictureBox") == "Green");
                // While connected the connection status label is empty.
                Assert.Equal("", Detector.Text(app, "ConnectionStatusLabel"));
                Assert.Equal("Connected to 127.0.0.1 / None", Detector.NetworkDialog(app));

                // Typing the second server's port into the same dialog moves the link.
                Detector.Connect(app, second);
                // The first server must close its link and the second must log the new login.
                first.WaitFor("link closed");
                second.WaitFor("logged in as " + BtdStandIn.User);
                app.Until(() => Detector.Connected(app));
                // Exactly one login on the first server shows that the program, with its 300 ms
                // reconnect interval, did not go back to the old address.
                Assert.Equal(1, first.Count("logged in"));
                // No form appeared that had no matching answer.
                Assert.Empty(app.Unanswered);
            }
        }

        /// <summary>
        /// A bad login makes the lamp alternate grey and red, while a full server leaves it steady
        /// red; both cases untick AllowConnect.
        /// </summary>
        [Theory]
        [InlineData("BAD-USER", "No server connection", "Grey Red", "Bad user name or password")]
        [InlineData("MAX-CLIENTS", "Max clients already connected. Close the application", "Red", "Server client limit reached")]
        public void RejectedLoginShowsOnTheConnectionLampAndTheDialog(string reason, string label, string lamp, string shown)
        {
            using (BtdStandIn server = new BtdStandIn())
            using (TcpClient other = new TcpClient())
            using (AppDriver app = Detector.Start())
            {
                // For MAX-CLIENTS another client logs in first with the raw login line,
                // "CONNECT,MESSENGER,user,hash" plus CRLF, hashed with the program's own
                // PasswordHash. The program's own login is then the one refused.
                if (reason == "MAX-CLIENTS")
                {
                    other.Connect(IPAddress.Loopback, server.Port);
                    byte[] login = System.Text.Encoding.ASCII.GetBytes("CONNECT,MESSENGER," + BtdStandIn.User + "," + LWServer.PasswordHash(BtdStandIn.Password) + "\r\n");
                    other.GetStream().Write(login, 0, login.Length);
                    server.WaitFor("logged in as");
                }
                // The BAD-USER case types a wrong password, and the other case types the right
                // one.
                Detector.Connect(app, server, password: reason == "BAD-USER" ? "wrongpass" : BtdStandIn.Password);
                // The server logs the refusal reason, which must match the case.
                server.WaitFor("refused, " + reason);
                app.Until(() => Detector.Text(app, "ConnectionStatusLabel") == label);
                Assert.Equal(lamp, Detector.Colours(app, "ConnectionPictureBox"));
                // After the refusal AllowConnect is unticked, so the program makes no further
                // attempts.
                Assert.False(app.Ui(() => app.Get<CheckBox>("AllowConnectCheckBox").Checked));
                Assert.Equal("Connecting not allowed / " + shown, Detector.NetworkDialog(app));
                // The single refusal confirms that no retry happened.
                Assert.Equal(1, server.Count("refused"));
                Assert.Empty(app.Unanswered);
            }
        }

        [Fact]
        public void AllowConnectDropsTheLinkAndLetsItReconnect()
        {
            using (BtdStandIn server = new BtdStandIn())
            using (AppDriver app = Detector.Start())
            {
                Detector.Connect(app, server);
                app.Until(() => Detector.Connected(app));
                // Unticking drops the link, and the program must then show that it has no server
                // connection.
                app.Click("AllowConnectCheckBox");
                server.WaitFor("link closed");
                app.Until(() => Detector.Text(app, "ConnectionStatusLabel") == "No server connection");
                // A second is more than three 300 ms reconnect intervals, so any reconnect while
                // unticked would show as a second login.
                System.Threading.Thread.Sleep(1000);
                Assert.Equal(1, server.Count("logged in"));

                app.Click("AllowConnectCheckBox");
                // Ticking the box again must bring a second login, counted from the start of the
                // log.
                server.WaitFor("logged in", 2);
                app.Until(() => Detector.Connected(app));
            }
        }

        [Fact]
        public void ServerLinesDriveTheLampsAndLabels()
        {
            using (BtdStandIn server = new BtdStandIn())
            using (AppDriver app = Detector.Start())
            {
                Detector.Connect(app, server);
                // Before activation, all three status labels read "Licence not activated" and all
                // three lamps are red.
                app.Until(() => Detector.Connected(app) && Detector.Text(app, "BTDStatusLabel") == "Licence not activated");
                foreach (string box in new[] { "Alert", "Warning", "BTD" })
                {
                    Assert.Equal("Licence not activated", Detector.Text(app, box + "StatusLabel"));
                    Assert.Equal("Red", Detector.Lamp(app, box + "PictureBox"));
                }
                Detector.Activate(app);
                // Once activated, the BTD label clears and its lamp turns green.
                app.Until(() => Detector.Text(app, "BTDStatusLabel") == "" && Detector.Lamp(app, "BTDPictureBox") == "Green");

                Detector.Flashes(app, "AlertPictureBox", "Red", () => server.Send("alert on"), () => server.Send("alert off"));
                Detector.Flashes(app, "WarningPictureBox", "Yellow", () => server.Send("warning on"), () => server.Send("warning off"));
                // Each server command must bring up its label. The undo is sent without waiting,
                // and the next pass waits for its own label.
                foreach (var (command, undo, label) in new[]
                {
                    ("fault main 2", "fault clear", "Main board fault"),
                    ("fault bcb 3", "fault clear", "Base control box fault"),
                    ("fault was 2", "fault clear", "Wide area sounder fault"),
                    ("fault df 4", "fault clear", "Direction finder fault"),
                    ("offset -15", "offset 0", "Time synchronisation fault"),
                    ("mode 0", "mode 1", "Not sampling")
                })
                {
                    server.Send(command);
                    app.Until(() => Detector.Text(app, "BTDStatusLabel") == label);
                    server.Send(undo);
                }
                // The last undo must leave the BTD label empty.
                app.Until(() => Detector.Text(app, "BTDStatusLabel") == "");
                // A fault makes the BTD lamp flash red, and clearing it brings the lamp back to
                // steady green rather than grey.
                Detector.Flashes(app, "BTDPictureBox", "Red", () => server.Send("fault main 2"), () => server.Send("fault clear"), "Green");

                server.Send("alert on");
                app.Until(() => app.Get<bool>("AlertActive"));
                // Turning the BTD off while an alert is active must clear the alert and show both
                // "not connected" labels.
                server.Send("btd off");
                app.Until(() => Detector.Text(app, "ConnectionStatusLabel") == "No BTD connection" && Detector.Text(app, "BTDStatusLabel") == "Not connected");
                Assert.False(app.Get<bool>("AlertActive"));
                // The alert lamp returns to grey once the BTD is gone.
                Assert.Equal("Grey", Detector.Lamp(app, "AlertPictureBox"));
                // Stopping the server inside its using block; the stopped flag makes the later
                // Dispose do nothing.
                server.Dispose();
                app.Until(() => Detector.Text(app, "ConnectionStatusLabel") == "No server connection");
            }
        }

        [Fact]
        public void OverrideServerStatesSetsTheStatesByHand()
        {
            using (BtdStandIn server = new BtdStandIn())
            using (AppDriver app = Detector.Start())
            {
                Detector.ConnectActivated(app, server);
                // The override boxes stay disabled until OverrideServerStates is ticked.
                Assert.False(app.Ui(() => app.Get<CheckBox>("OverrideAlertCheckBox").Enabled));
                app.Click("OverrideServerStatesCheckBox");
                Assert.True(app.Ui(() => app.Get<CheckBox>("OverrideAlertCheckBox").Enabled && app.Get<CheckBox>("OverrideFaultCheckBox").Enabled));
                app.Click("OverrideAlertCheckBox");
                app.Click("OverrideWarningCheckBox");
                app.Click("OverrideFaultCheckBox");
                // The server's status lines each second say otherwise; the boxes stand, and no fault is worked out.
                System.Threading.Thread.Sleep(2100);
                // All three states must still be set after two status seconds, even though the
                // server reports none of them.
                Assert.True(app.Get<bool>("AlertActive") && app.Get<bool>("WarningActive") && app.Get<bool>("FaultActive"));
                // The alert is already on through the override, so the start action is empty;
                // unticking the box ends the flash.
                Detector.Flashes(app, "AlertPictureBox", "Red", () => { }, () => app.Click("OverrideAlertCheckBox"));

                // Unticked, the server's states count again.
                app.Click("OverrideServerStatesCheckBox");
                // Unticking the master box clears the fault and also unticks the override fault
                // box.
                app.Until(() => !app.Get<bool>("FaultActive") && !app.Ui(() => app.Get<CheckBox>("OverrideFaultCheckBox").Checked));
                app.Until(() => !app.Get<bool>("WarningActive"));
                // The server's own alert is followed again.
                server.Send("alert on");
                app.Until(() => app.Get<bool>("AlertActive"));
            }
        }

        [Fact]
        public void MaskDFConfigFaultTurnsABareConfigStatusIntoNoFault()
        {
            using (BtdStandIn server = new BtdStandIn())
            using (AppDriver app = Detector.Start())
            {
                Detector.ConnectActivated(app, server);
                // This status must first show as a direction finder fault.
                server.Send("fault df 8");
                app.Until(() => Detector.Text(app, "BTDStatusLabel") == "Direction finder fault");
                // After the mask the same status shows no fault, and FaultActive is cleared.
                app.Click("MaskDFConfigFaultButton");
                app.Until(() => Detector.Text(app, "BTDStatusLabel") == "");
                Assert.False(app.Get<bool>("FaultActive"));
                // A different status still shows as a fault while the mask is set.
                server.Send("fault df 18");
                app.Until(() => Detector.Text(app, "BTDStatusLabel") == "Direction finder fault");
                Assert.True(app.Get<bool>("FaultActive"));
            }
        }

        [Fact]
        public void ModuleInfoCycleFillsAboutAndGetModuleInfoRestartsIt()
        {
            // Each --module option gives one module's version, serial and two further fields. The
            // first becomes ModuleInfos[0] and the second ModuleInfos[1].
            using (BtdStandIn server = new BtdStandIn("--module 2.1.0,BTD12345,2024-02-02,BTD-100 --module 1.5.0,N/A,2024-03-03,N/A"))
            using (AppDriver app = Detector.Start())
            {
                Detector.Connect(app, server);
                app.Until(() => ModuleInfo.ModuleInfos[1].Version == "1.5.0" && ModuleInfo.ModuleInfos[0].SerialNumber == "BTD12345");
                // Overwriting a value and waiting 1.5 s shows that the cycle does not repeat by
                // itself; the button then fetches it again.
                ModuleInfo.ModuleInfos[1].Version = "CN/C";
                System.Threading.Thread.Sleep(1500);
                Assert.Equal("CN/C", ModuleInfo.ModuleInfos[1].Version);
                app.Click("GetModuleInfoButton");
                app.Until(() => ModuleInfo.ModuleInfos[1].Version == "1.5.0");

                // Opened while nothing is known, the About box fills as the replies come in.
                foreach (ModuleInfo module in ModuleInfo.ModuleInfos)
                {
                    // Clears every module, so the About box opens before any value is known.
                    module.Version = module.SerialNumber = "CN/C";
                }
                // The order is the one AboutModules uses: module 1's version, module 0's version,
                // then module 0's serial. first keeps the labels as the box first showed them.
                string[] expected = { "1.5.0", "2.1.0", "BTD12345" }, first = null;
                app.Answer(f =>
                {
                    // Declines every form other than the About box.
                    if (!(f is LWMAbout))
                    {
                        return false;
                    }
                    first = first ?? Detector.AboutModules(f);
                    // Declines until the labels match; once they do, the box is closed with
                    // Cancel.
                    if (!Detector.AboutModules(f).SequenceEqual(expected))
                    {
                        return false;
                    }
                    f.DialogResult = DialogResult.Cancel;
                    return true;
                });
                Detector.ShowAbout(app);
                // No registered answer is left unused.
                Assert.Equal(0, app.PendingAnswers);
                // The first labels differ from the expected ones, which shows that the box filled
                // only after it opened.
                Assert.NotEqual(expected, first);
                Assert.True(app.Unanswered.Count == 0, string.Join("; ", app.Unanswered));
            }
        }

        [Fact]
        public void AboutRejectsAnUnknownCodeAndOkStoresItTrimmedAndEncrypted()
        {
            using (BtdStandIn server = new BtdStandIn())
            {
                using (AppDriver app = Detector.Start())
                {
                    Detector.Connect(app, server);
                    // The server's default serial must arrive before the About box is checked.
                    app.Until(() => ModuleInfo.ModuleInfos[0].SerialNumber == "BTD00001");
                    List<string> boxes = new List<string>();
                    string[] status = new string[2];
                    // The error message box is answered with OK, and its text is recorded in
                    // boxes.
                    app.Answer(AppDriver.Box("Bad activation code", DialogResult.OK, boxes));
                    // Check Code's message box must come from the dialog's own loop, so the click is posted to it.
                    app.Answer(f =>
                    {
                        // Declines until the box shows the serial; after Check Code, it declines
                        // until the message box has been answered.
                        if (!(f is LWMAbout) || Detector.AboutModules(f)[2] != "BTD00001" || status[0] != null && boxes.Count == 0)
                        {
                            return false;
                        }
                        Label label = (Label)AppDriver.Get(f, "ActivationStatusValueLabel");
                        if (status[0] == null)
                        {
                            status[0] = label.Text;
                            ((TextBox)AppDriver.Get(f, "ActivationCodeTextBox")).Text = " 0123ABCD ";
                            f.BeginInvoke((Action)((Button)AppDriver.Get(f, "CheckCodeButton")).PerformClick);
                            return false;
                        }
                        // The status after the rejected code is recorded, and then OK is pressed.
                        status[1] = label.Text;
                        ((Button)AppDriver.Get(f, "OkButton")).PerformClick();
                        return true;
                    });
                    Detector.ShowAbout(app);
                    Assert.Equal(new[] { "Request code from BRATEVEL", "Activation Code Rejected" }, status);
                    Assert.Single(boxes);
                    // OK stores the code that Check Code tested (issue 7, slip 4), and the licence stays inactive.
                    Assert.Equal("0123ABCD", app.Get<string>("ActivationCode"));
                    Assert.False(app.Get<bool>("LicenceActivated"));
                    app.Until(() => Detector.Text(app, "AlertStatusLabel") == "Licence not activated");
                }
                // Read once the program has closed. Code page 28591 maps each byte to one
                // character, so plain code text anywhere in the file would be found.
                Assert.DoesNotContain("0123ABCD", File.ReadAllText(Path.Combine(AppDriver.DataFolder, "SettingsEncrypted.db"), System.Text.Encoding.GetEncoding(28591)));
                // A fresh start reads the stored code back from the database.
                using (AppDriver again = new AppDriver().Start())
                {
                    Assert.Equal("0123ABCD", again.Get<string>("ActivationCode"));
                }
            }
        }

        [Fact]
        public void PopupOnFaultBringsTheMinimisedWindowBack()
        {
            AppDriver.WindowManager();
            using (BtdStandIn server = new BtdStandIn())
            using (AppDriver app = Detector.Start())
            {
                NotifyIcon icon = app.Get<NotifyIcon>("AppNotifyIcon");
                Detector.Connect(app, server);
                app.Until(() => Detector.Connected(app));
                // Minimising on the UI thread must show the tray icon.
                app.Ui(() => app.App.WindowState = FormWindowState.Minimized);
                app.Until(() => icon.Visible);
                server.Send("fault main 2");
                // Without the popup option, a fault leaves the window minimised.
                System.Threading.Thread.Sleep(2000);
                Assert.True(icon.Visible);
                server.Send("fault clear");
                app.Click("PopupMessageOnFaultCheckBox");
                // Ticking the option while no fault is active does not restore the window either.
                System.Threading.Thread.Sleep(1500);
                Assert.True(icon.Visible);
                server.Send("fault main 2");
                // The next fault hides the icon and brings the window back, normal and in the
                // taskbar.
                app.Until(() => !icon.Visible);
                Assert.True(app.Ui(() => app.App.WindowState == FormWindowState.Normal && app.App.ShowInTaskbar));
            }
        }

        [Fact]
        public void StatusTimerRollsTheLogFilesAndDeletesOldOnes()
        {
            // The period of 2 s makes the status timer start a new activity log within the wait.
            using (AppDriver app = Detector.Start("[Activity Log File]\nAutoNewFilePeriodSeconds=2\n"))
            {
                string folder = Path.Combine(AppDriver.DataFolder, "Activity Logs");
                string old = Path.Combine(folder, "LWM Activity 2000-01-01 00-00-00.log");
                File.WriteAllText(old, "");
                // The write time is set to 2000 so the file counts as old, whatever its name says.
                File.SetLastWriteTimeUtc(old, new DateTime(2000, 1, 1));
                // Counts the files present at start; the wait then needs the old file gone and at
                // least one more file than this count.
                int started = Directory.GetFiles(folder, "LWM Activity *.log").Length;
                app.Until(() => !File.Exists(old) && Directory.GetFiles(folder, "LWM Activity *.log").Length >= started + 1);
            }
        }

        [Fact]
        public void RewriteEncryptedDBTablesKeepsEveryRowReadable()
        {
            using (AppDriver app = Detector.Start())
            {
                Recipient ann = Detector.AddRecipient(app, "Ann", r => { r.MobilePhoneNumber = "+447700900001"; r.EMailAddress = "ann@example.com"; });
                Detector.AddRecipient(app, "Bob", r => r.Notes = "night shift");
                app.Ui(() =>
                {
                    SMSTwilio twilio = app.Get<SMSTwilio>("sMSTwilio");
                    twilio.AccountSID = "AC0001";
                    twilio.AuthToken = "token";
                    twilio.SenderID = "Works";
                    // Each of these writes must report success before the rewrite runs.
                    Assert.True(twilio.DBWriteEncrypted());
                    EMailServer mail = app.Get<EMailServer>("eMailServer");
                    mail.FromMailboxAddress = "messenger@example.com";
                    mail.SMTPServerAddress = "127.0.0.1";
                    mail.SMTPServerPortNumber = 8025;
                    mail.SMTPServerPassword = "mailpass";
                    Assert.True(mail.DBWriteEncrypted());
                });
                // A change not yet written is written by the rewrite.
                ann.Notes = "changed";
                // The rewrite runs with two recipients, the SMS settings and the mail settings
                // already in the database.
                app.Click("RewriteEncryptedDBTablesButton");
                Assert.Empty(app.Unanswered);
            }
            // A new start reads the database as written, so every field is checked after a real
            // reload.
            using (AppDriver app = new AppDriver().Start())
            {
                Recipient[] recipients = app.Ui(() => app.Get<ListView>("RecipientsListView").Items.Cast<ListViewItem>().Select(i => (Recipient)i.Tag).ToArray());
                // Bob has no phone number or e-mail address, which leaves two trailing spaces.
                Assert.Equal(new[] { "Ann changed +447700900001 ann@example.com", "Bob night shift  " },
                    recipients.Select(r => r.RecipientName + " " + r.Notes + " " + r.MobilePhoneNumber + " " + r.EMailAddress));
                SMSTwilio twilio = app.Get<SMSTwilio>("sMSTwilio");
                Assert.Equal("AC0001 token Works", twilio.AccountSID + " " + twilio.AuthToken + " " + twilio.SenderID);
                EMailServer mail = app.Get<EMailServer>("eMailServer");
                Assert.Equal("messenger@example.com 127.0.0.1 8025 mailpass", mail.FromMailboxAddress + " " + mail.SMTPServerAddress + " " + mail.SMTPServerPortNumber + " " + mail.SMTPServerPassword);
                Assert.Empty(app.Unanswered);
            }
        }

        [Fact]
        public void MiscTestShowsTheLocalAddress()
        {
            using (AppDriver app = Detector.Start())
            {
                List<string> shown = new List<string>();
                // Every message box text is recorded in shown and answered with OK.
                app.Answer(AppDriver.Box(null, DialogResult.OK, shown));
                app.Click("MiscTestButton");
                // The first IPv4 address of the host's own name, which the button's single message
                // must show.
                string expected = Dns.GetHostEntry(Dns.GetHostName()).AddressList.First(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
                Assert.Equal(new[] { expected }, shown);
            }
        }
    }

    /// <summary>The message handler's checks on the lines it is given, on one started program.</summary>
    public class MessageHandlerTests : IClassFixture<MessageHandlerTests.Program>
    {
        /// <summary>
        /// One program shared by all the cases of this class. AllowConnect is turned off so no
        /// server traffic mixes with the lines under test.
        /// </summary>
        public sealed class Program : IDisposable
        {
            public readonly AppDriver App = AppDriver.FirstRun();

            public Program()
            {
                App.Get<LWServer>("_lWServer").AllowConnect = false;
            }

            public void Dispose()
            {
                App.Dispose();
            }
        }

        readonly AppDriver app;

        public MessageHandlerTests(Program program)
        {
            app = program.App;
        }

        [Theory]
        [InlineData("HEARTBEAT", true, null)]
        [InlineData("READ,any,text", false, null)]
        [InlineData("HEARTBEAT,1", false, "Rx Bad number of params Error: HEARTBEAT")]
        [InlineData("STATUS", false, "Rx Command Name Error: STATUS")]
        [InlineData("RTC:,2024-01-01,noon", true, "Rx Parameter decode exception: RTC:")]
        public void LinesNeedAKnownNameAndTheirParameterCount(string line, bool good, string logged)
        {
            LWServer server = app.Get<LWServer>("_lWServer");
            // Setting the field to zero means a nonzero value afterwards shows that the handler
            // took the line as good.
            AppDriver.Set(server, "_lastGoodMessageTicks", 0L);
            // Clearing the debug box leaves only this line's log to check.
            app.Ui(() => app.Get<TextBox>("SoftwareDebugTextBox").Clear());
            // The handler is called by name on the UI thread with the raw line.
            app.Ui(() => app.Call("MessageHandler", line));
            Assert.Equal(good, (long)AppDriver.Get(server, "_lastGoodMessageTicks") != 0);
            string log = app.Ui(() => app.Get<TextBox>("SoftwareDebugTextBox").Text);
            // With no expected text, no "Rx " error may appear at all. The RTC case is counted as
            // good and still logs its decode error.
            Assert.True(logged == null ? !log.Contains("Rx ") : log.Contains(logged), log);
        }
    }
}
