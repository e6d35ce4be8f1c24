using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using MimeKit;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LW_Messenger.Tests
{
    /// <summary>
    /// The local servers the message tests send to: Debian's SMTP server (aiosmtpd) and the SMS providers' stand-in
    /// (stubs/sms-providers.sh). A test class joins the collection "Stand-ins" and takes this fixture in its
    /// constructor; each server starts on first use, and all are stopped when the collection ends.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        SmtpServer smtp;

        public SmtpServer Smtp => smtp ?? (smtp = new SmtpServer());

        public SmsProviders Sms => SmsProviders.Up();

        public void Dispose()
        {
            smtp?.Dispose();
            SmsProviders.Down();
        }

        /// <summary>The repository folder, from this file's place at compile time.</summary>
        public static string Repository([CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Starts a program whose output is kept for the failure message; its environment is this process's.</summary>
        public static Process Run(string file, string arguments, StringBuilder output)
        {
            var process = new Process
            {
                StartInfo = new ProcessStartInfo(file, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            DataReceivedEventHandler keep = (s, e) => { lock (output) { output.AppendLine(e.Data); } };
            process.OutputDataReceived += keep;
            process.ErrorDataReceived += keep;
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        public static void WaitListening(int port, Process process, StringBuilder output)
        {
            for (DateTime end = DateTime.Now.AddSeconds(20); ; Thread.Sleep(100))
            {
                Assert.True(!process.HasExited && DateTime.Now < end, process.StartInfo.FileName + " did not start: " + output);
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return;
                }
                catch (SocketException)
                {
                }
            }
        }

        /// <summary>Ends a program and waits until its port takes no more connections.</summary>
        public static void End(Process process, int port)
        {
            try
            {
                process.Kill();
            }
            catch (InvalidOperationException)
            {
                // It had ended already.
            }
            for (DateTime end = DateTime.Now.AddSeconds(10); DateTime.Now < end; Thread.Sleep(100))
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                }
                catch (SocketException)
                {
                    return;
                }
            }
        }
    }

    [CollectionDefinition("Stand-ins")]
    public class StandInsCollection : ICollectionFixture<StandIns>
    {
    }

    /// <summary>Debian's aiosmtpd on a free 127.0.0.1 port; each message it receives is a file in its maildir.</summary>
    public sealed class SmtpServer : IDisposable
    {
        readonly string maildir = Path.Combine(Path.GetTempPath(), "lwm-smtp-" + Guid.NewGuid().ToString("N"));
        readonly StringBuilder output = new StringBuilder();
        Process process;

        public int Port { get; } = StandIns.FreePort();

        public SmtpServer()
        {
            Start();
        }

        public void Start()
        {
            process = StandIns.Run("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + Port + " -c aiosmtpd.handlers.Mailbox " + maildir, output);
            StandIns.WaitListening(Port, process, output);
        }

        public void Stop()
        {
            if (process != null)
            {
                StandIns.End(process, Port);
                process = null;
            }
        }

        /// <summary>The messages received so far, oldest first.</summary>
        public List<MimeMessage> Received
        {
            get
            {
                string folder = Path.Combine(maildir, "new");
                return Directory.Exists(folder)
                    ? Directory.GetFiles(folder).OrderBy(File.GetLastWriteTimeUtc).Select(f => MimeMessage.Load(f)).ToList()
                    : new List<MimeMessage>();
            }
        }

        public void Clear()
        {
            string folder = Path.Combine(maildir, "new");
            if (Directory.Exists(folder))
            {
                Array.ForEach(Directory.GetFiles(folder), File.Delete);
            }
        }

        public void Dispose()
        {
            Stop();
            if (Directory.Exists(maildir))
            {
                Directory.Delete(maildir, true);
            }
        }
    }

    /// <summary>
    /// The SMS providers' stand-in, one for the test process. stubs/sms-providers.sh makes its authority, makes Mono
    /// trust it in this process's XDG_CONFIG_HOME (the test settings' own) and starts it; https_proxy is then set in
    /// this process only, before the program's first HTTP call, and stays set. Stop ends the stand-in; the next Up
    /// starts it again on the same port, which the program's HTTP clients keep.
    /// </summary>
    public sealed class SmsProviders
    {
        static SmsProviders shared;

        readonly Dictionary<string, string> environment = new Dictionary<string, string>();
        readonly StringBuilder output = new StringBuilder();
        readonly string accounts = Path.Combine(StandIns.Repository(), "stubs", "SmsProviders", "accounts.txt");
        Process process;

        public int Port { get; private set; }

        SmsProviders()
        {
            string script = Path.Combine(StandIns.Repository(), "stubs", "sms-providers.sh");
            Process start = StandIns.Run("bash", "\"" + script + "\" start \"" + accounts + "\" \"" + Environment.GetEnvironmentVariable("XDG_CONFIG_HOME") + "\"", output);
            Assert.True(start.WaitForExit(120000) && start.ExitCode == 0, "sms-providers.sh failed: " + output);
            start.WaitForExit();
            foreach (string line in output.ToString().Split('\n').Where(l => l.StartsWith("export ")))
            {
                string[] pair = line.Substring(7).Trim().Split(new[] { '=' }, 2);
                environment[pair[0]] = pair[1];
            }
            Port = new Uri(environment["https_proxy"]).Port;
            process = Process.GetProcessById(int.Parse(File.ReadAllText(Path.Combine(Folder, "pid")).Trim(), CultureInfo.InvariantCulture));
            Environment.SetEnvironmentVariable("https_proxy", environment["https_proxy"]);
            // The tests' domain is unloaded at the end of the run (or the process ends).
            EventHandler end = (s, e) =>
            {
                Stop();
                if (Directory.Exists(Folder))
                {
                    Directory.Delete(Folder, true);
                }
            };
            AppDomain.CurrentDomain.DomainUnload += end;
            AppDomain.CurrentDomain.ProcessExit += end;
        }

        public static SmsProviders Up()
        {
            if (shared == null)
            {
                shared = new SmsProviders();
            }
            else if (shared.process == null)
            {
                shared.Start();
            }
            return shared;
        }

        public static void Down()
        {
            shared?.Stop();
        }

        string Folder => environment["SMS_PROVIDERS_DIR"];

        /// <summary>The stand-in again, on its port, with the same certificates, accounts and outbox.</summary>
        public void Start()
        {
            string dll = Path.Combine(Folder, "art", "bin", "SmsProviders", "debug", "SmsProviders.dll");
            process = StandIns.Run("dotnet", string.Join(" ", "\"" + dll + "\"", Port, "\"" + Path.Combine(Folder, "certs") + "\"",
                "\"" + accounts + "\"", "\"" + environment["SMS_OUTBOX"] + "\""), output);
            StandIns.WaitListening(Port, process, output);
        }

        /// <summary>Ends the stand-in (the first one is not this process's child, so it is tracked by its port).</summary>
        public void Stop()
        {
            if (process != null)
            {
                StandIns.End(process, Port);
                process = null;
            }
        }

        /// <summary>An account of stubs/SmsProviders/accounts.txt: provider, name, secret, credit, price.</summary>
        public string[] Account(string provider)
        {
            return File.ReadAllLines(accounts).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .First(f => f.Length == 5 && f[0] == provider);
        }

        /// <summary>The messages the stand-in accepted, oldest first (provider, account, from, to, text, id).</summary>
        public List<JObject> Outbox
        {
            get
            {
                string file = environment["SMS_OUTBOX"];
                return File.Exists(file) ? File.ReadAllLines(file).Select(JObject.Parse).ToList() : new List<JObject>();
            }
        }

        /// <summary>An account's balance as the stand-in works it out: credit less the price of each accepted message.</summary>
        public decimal Balance(string provider)
        {
            string[] account = Account(provider);
            return decimal.Parse(account[3], CultureInfo.InvariantCulture) -
                   Outbox.Count(m => (string)m["provider"] == provider && (string)m["account"] == account[1]) * decimal.Parse(account[4], CultureInfo.InvariantCulture);
        }
    }
}
