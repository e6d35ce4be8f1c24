// A plain stand-in for the BTD server program, which cannot be had. Written from the program's side of
// the link (LWServer and the message handler), it serves MESSENGER clients on 127.0.0.1 only and keeps a
// detector state that its operator changes on standard input; every line it sends is built from that
// state and the clock. Type "help" for the commands.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace BTDServer;

/// <summary>
/// Main parses the options and, if they are valid, binds a TCP listener and a UDP socket on
/// loopback, then starts background threads. One thread answers discovery, one accepts connections
/// and gives each client its own Serve thread, and one sends the timed lines; the main thread reads
/// operator commands. A client must send CONNECT,MESSENGER,user,hash as its first line within 10
/// seconds, where hash is the Base64 SHA-256 of the password. It then gets CONNECT-ACCEPT and
/// BTD-CONFIG and can ask for MODULE-INFO,n until it sends DISCONNECT. The clients list is touched
/// only under a lock on it. Client.Send locks its client so that lines from the timer and command
/// threads do not interleave on one stream.
/// </summary>
internal static class Program
{
    const string Usage = "BTDServer --user NAME --password PASSWORD [--name SERVERNAME] [--broadcast-port 10010] [--port 10011]\n" +
                         "          [--max-clients 1] [--heartbeat 5] [--status 10] [--module VERSION,SERIAL,BUILDDATE,PARTNUMBER]...\n" +
                         "Each --module gives the next module (0 = BTD, 1 = server); without any, two defaults are used.";
    const string Help = "btd on|off          BTD connected (BTD-CONFIG) or disconnected (BTD-DISCONNECTED)\n" +
                        "searching           BTD lost, server searching for it (SEARCHING)\n" +
                        "warning on|off      warning state (WARNING:, then in every NFDATA:)\n" +
                        "alert on|off        alert state\n" +
                        "fault BOARD VALUE   board status; BOARD system (decimal), main, ui, bcb, df, was (hex); above 1 is a fault\n" +
                        "fault clear         every board back to 0\n" +
                        "offset MINUTES      detector clock ahead (+) or behind (-) this PC's clock (RTC:)\n" +
                        "mode N              operating mode, 1 = sampling (STATUS:)\n" +
                        "flash KM DEG [N]    N flashes (1-4) at KM km, DEG degrees (FDATA:)\n" +
                        "location LAT LON    detector position (LOCATION)\n" +
                        "disconnect          tell every client to disconnect (DISCONNECT) and close\n" +
                        "drop                close every client link without a word\n" +
                        "show                state and clients\n" +
                        "quit";

    static string userName = "", passwordHash = "", serverName = Environment.MachineName;
    static int broadcastPort = 10010, connectionPort = 10011, maxClients = 1, heartbeatSeconds = 5, statusSeconds = 10;
    static readonly List<string[]> modules = new();

    // Detector state. BTD-CONFIG [2]-[4]: overhead, vicinity and direct-strike range km. [8]-[28]: pSNR, sSNR, P/S ratio,
    // charged rain V/m, E-field V/m, DF sensitivity, vicinity and direct flashes per warning, warning delay s, relay
    // self-test on/off s, relay mode, mode-1 warning on/off/persist, alert on/off/persist, mode-2 warning/alert persist,
    // cancellation optical limit.
    static readonly int[] ranges = { 10, 20, 5 };
    static readonly int[] sensitivities = { 8, 8, 3, 1000, 2000, 5, 2, 1, 60, 10, 10, 1, 1, 1, 900, 1, 1, 600, 900, 600, 3 };
    static bool btdConnected = true, warning, alert;
    static readonly int configFlags = 0, sensorId = 1;
    static int operatingMode = 1, flashesTotal, sequence;
    static double latitude = 52.2, longitude = 0.12, clockOffsetMinutes;
    static readonly string[] boardNames = { "system", "main", "ui", "bcb", "df", "was" };
    static readonly int[] boards = new int[6];
    static readonly DateTime started = DateTime.Now;
    static readonly List<Client> clients = new();

    sealed class Client(TcpClient tcp)
    {
        public readonly TcpClient Tcp = tcp;
        public readonly string Address = tcp.Client.RemoteEndPoint?.ToString() ?? "";

        public void Send(string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
            lock (this)
            {
                try { Tcp.GetStream().Write(bytes); }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { }
            }
        }
    }

    static int Main(string[] args)
    {
        bool argumentsOk;
        try { argumentsOk = ReadArguments(args); }
        catch (FormatException) { argumentsOk = false; }
        if (!argumentsOk)
        {
            Console.Error.WriteLine(Usage);
            return 1;
        }
        TcpListener listener = new(IPAddress.Loopback, connectionPort);
        listener.Start();
        UdpClient udp = new(new IPEndPoint(IPAddress.Loopback, broadcastPort));
        Start(() => AnswerDiscovery(udp));
        Start(() => { while (true) { TcpClient tcp = listener.AcceptTcpClient(); Start(() => Serve(tcp)); } });
        Start(SendPeriodicLines);
        Log($"{serverName} on 127.0.0.1: discovery port {broadcastPort}, connection port {connectionPort}, user {userName}, at most {maxClients} client(s). Type help.");
        string? line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit")
                return 0;
            try { Command(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException) { Console.WriteLine(Help); }
        }
        // Without standard input (e.g. started in the background) it serves until stopped.
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    static bool ReadArguments(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--user": userName = value; break;
                case "--password": passwordHash = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(value))); break;
                case "--name": serverName = value; break;
                case "--broadcast-port": broadcastPort = int.Parse(value); break;
                case "--port": connectionPort = int.Parse(value); break;
                case "--max-clients": maxClients = int.Parse(value); break;
                case "--heartbeat": heartbeatSeconds = int.Parse(value); break;
                case "--status": statusSeconds = int.Parse(value); break;
                case "--module":
                    string[] module = value.Split(',');
                    if (module.Length != 4) return false;
                    modules.Add(module);
                    break;
                default: return false;
            }
        }
        if (modules.Count == 0)
        {
            string built = File.GetLastWriteTime(Environment.ProcessPath ?? "").ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            modules.Add(new[] { "2.0.0", "BTD" + sensorId.ToString("D5", CultureInfo.InvariantCulture), "2024-01-15", "BTD-100" });
            modules.Add(new[] { typeof(Program).Assembly.GetName().Version?.ToString() ?? "", "N/A", built, "N/A" });
        }
        return args.Length % 2 == 0 && userName != "" && passwordHash != "";
    }

    static void Start(ThreadStart work) => new Thread(work) { IsBackground = true }.Start();

    static void Log(string text) => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ", CultureInfo.InvariantCulture) + text);

    static void AnswerDiscovery(UdpClient udp)
    {
        while (true)
        {
            IPEndPoint from = new(IPAddress.Any, 0);
            string[] request = Encoding.UTF8.GetString(udp.Receive(ref from)).Trim().Split(',');
            if (request.Length == 2 && request[0] == "DISCOVER")
            {
                byte[] answer = Encoding.UTF8.GetBytes("SERVER," + serverName);
                udp.Send(answer, answer.Length, from);
                Log($"discovery from {request[1]} at {from} answered");
            }
        }
    }

    static void Serve(TcpClient tcp)
    {
        Client client = new(tcp);
        using (tcp)
        {
            StreamReader reader = new(tcp.GetStream());
            tcp.GetStream().ReadTimeout = 10000;
            string[] login;
            try { login = (reader.ReadLine() ?? "").Split(','); }
            catch (IOException) { login = Array.Empty<string>(); }
            if (login.Length != 4 || login[0] != "CONNECT")
            {
                Log($"{client.Address}: no login, closed");
                return;
            }
            string? reject = null;
            lock (clients)
            {
                if (login[1] != "MESSENGER" || login[2] != userName || login[3] != passwordHash)
                    reject = "BAD-USER";
                else if (clients.Count >= maxClients)
                    reject = "MAX-CLIENTS";
                else
                    clients.Add(client);
            }
            if (reject != null)
            {
                client.Send("CONNECT-REJECT," + reject);
                Log($"{client.Address}: {login[1]} login as {login[2]} refused, {reject}");
                return;
            }
            Log($"{client.Address}: {login[1]} logged in as {login[2]}");
            client.Send("CONNECT-ACCEPT");
            client.Send(ConfigLine());
            tcp.GetStream().ReadTimeout = Timeout.Infinite;
            try
            {
                string? line;
                while ((line = reader.ReadLine()) != null && line != "DISCONNECT")
                {
                    string[] fields = line.Split(',');
                    if (fields.Length == 2 && fields[0] == "MODULE-INFO" && int.TryParse(fields[1], out int n))
                        client.Send(Line("MODULE-INFO", n, string.Join(",", n >= 0 && n < modules.Count ? modules[n] : new[] { "N/A", "N/A", "N/A", "N/A" })));
                    else
                        Log($"{client.Address}: unknown line {line}");
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
            lock (clients)
                clients.Remove(client);
            Log($"{client.Address}: link closed");
        }
    }

    static void SendPeriodicLines()
    {
        for (int second = 1; ; second++)
        {
            Thread.Sleep(1000);
            if (second % heartbeatSeconds == 0)
                Broadcast("HEARTBEAT", false);
            if (second % statusSeconds == 0 && btdConnected)
            {
                Broadcast(StatusLine(), false);
                Broadcast(NoFlashLine(), false);
            }
        }
    }

    static void Broadcast(string line, bool show = true)
    {
        Client[] all;
        lock (clients)
            all = clients.ToArray();
        foreach (Client client in all)
            client.Send(line);
        if (show)
            Log($"sent to {all.Length} client(s): {line}");
    }

    static void Command(string[] words)
    {
        switch (words.Length == 0 ? "" : words[0])
        {
            case "": break;
            case "btd":
                btdConnected = On(words[1]);
                Broadcast(btdConnected ? ConfigLine() : "BTD-DISCONNECTED");
                break;
            case "searching":
                btdConnected = false;
                Broadcast("SEARCHING");
                break;
            case "warning":
                warning = On(words[1]);
                Broadcast(WarningLine());
                break;
            case "alert":
                alert = On(words[1]);
                Broadcast(WarningLine());
                break;
            case "fault":
                if (words[1] == "clear")
                    Array.Clear(boards);
                else
                {
                    int board = Array.IndexOf(boardNames, words[1]);
                    boards[board] = int.Parse(words[2], board == 0 ? NumberStyles.Integer : NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
                Broadcast(StatusLine());
                break;
            case "offset":
                clockOffsetMinutes = double.Parse(words[1], CultureInfo.InvariantCulture);
                Broadcast(Line("RTC:", BtdNow().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), BtdNow().ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                break;
            case "mode":
                operatingMode = int.Parse(words[1], CultureInfo.InvariantCulture);
                Broadcast(StatusLine());
                break;
            case "flash":
                Broadcast(FlashLine(int.Parse(words[1], CultureInfo.InvariantCulture), int.Parse(words[2], CultureInfo.InvariantCulture),
                    words.Length > 3 ? Math.Clamp(int.Parse(words[3], CultureInfo.InvariantCulture), 1, 4) : 1));
                break;
            case "location":
                latitude = double.Parse(words[1], CultureInfo.InvariantCulture);
                longitude = double.Parse(words[2], CultureInfo.InvariantCulture);
                Broadcast(Line("LOCATION", latitude, longitude));
                break;
            case "disconnect":
                Broadcast("DISCONNECT");
                Drop();
                break;
            case "drop":
                Drop();
                break;
            case "show":
                lock (clients)
                    Log($"BTD {(btdConnected ? "connected" : "disconnected")}, warning {warning}, alert {alert}, mode {operatingMode}, " +
                        $"boards {string.Join(" ", boardNames.Select((b, i) => b + "=" + boards[i].ToString(i == 0 ? "D" : "X2", CultureInfo.InvariantCulture)))}, " +
                        $"clock offset {clockOffsetMinutes} min, {flashesTotal} flashes, clients: {string.Join(" ", clients.Select(c => c.Address))}");
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }

    static bool On(string word) => word == "on" ? true : word == "off" ? false : throw new FormatException();

    static void Drop()
    {
        lock (clients)
            foreach (Client client in clients)
                client.Tcp.Close();
    }

    static DateTime BtdNow() => DateTime.Now.AddMinutes(clockOffsetMinutes);

    static string Line(params object[] fields) => string.Join(",", fields.Select(f => Convert.ToString(f, CultureInfo.InvariantCulture)));

    static object[] DateTimeFields(DateTime t) =>
        new object[] { t.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), t.ToString("HH:mm:ss", CultureInfo.InvariantCulture) };

    static object[] BoardFields() => boards.Select((b, i) => (object)b.ToString(i == 0 ? "D" : "X2", CultureInfo.InvariantCulture)).ToArray();

    // BTD-CONFIG, 35 fields: see the state above; [32] (an admin password hash on the real server) is not used here.
    static string ConfigLine() => Line(new object[] { "BTD-CONFIG", btdConnected, ranges[0], ranges[1], ranges[2], 0, latitude, longitude }
        .Concat(sensitivities.Cast<object>())
        .Concat(new object[] { "210000", "070000", sensorId, 0, configFlags, operatingMode, 1.0 }).ToArray());

    static string WarningLine() => Line(new object[] { "WARNING:", sensorId, alert ? 1 : 0, warning ? 1 : 0 }.Concat(DateTimeFields(BtdNow())).ToArray());

    // NFDATA:, 14 fields: sensor, date, time, config flags, mode, warning, alert, six board statuses, sequence.
    static string NoFlashLine() => Line(new object[] { "NFDATA:", sensorId }.Concat(DateTimeFields(BtdNow()))
        .Concat(new object[] { configFlags, operatingMode, warning ? 1 : 0, alert ? 1 : 0 }).Concat(BoardFields())
        .Append(++sequence).ToArray());

    // STATUS:, 21 fields: sensor, date, time, config flags, mode, six board statuses, then warning, alert, flashes so
    // far, clients, uptime s, latitude, longitude, heartbeat s, status s, sequence.
    static string StatusLine()
    {
        int clientCount;
        lock (clients)
            clientCount = clients.Count;
        return Line(new object[] { "STATUS:", sensorId }.Concat(DateTimeFields(BtdNow())).Concat(new object[] { configFlags, operatingMode })
            .Concat(BoardFields()).Concat(new object[] { warning ? 1 : 0, alert ? 1 : 0, flashesTotal, clientCount,
                (int)(DateTime.Now - started).TotalSeconds, latitude, longitude, heartbeatSeconds, statusSeconds, ++sequence }).ToArray());
    }

    // FDATA:, 37 fields: sensor, date, time, config flags, flashes, mode, flashes so far, six board statuses, four
    // flash slots of date, time, ms, distance km, direction degrees (unused slots zero), nearest km, warning, alert, sequence.
    static string FlashLine(int distance, int direction, int count)
    {
        DateTime now = BtdNow();
        flashesTotal += count;
        List<object> fields = new() { "FDATA:", sensorId };
        fields.AddRange(DateTimeFields(now));
        fields.AddRange(new object[] { configFlags, count, operatingMode, flashesTotal });
        fields.AddRange(BoardFields());
        for (int i = 0; i < 4; i++)
        {
            DateTime flashTime = now.AddSeconds(i - count + 1);
            fields.AddRange(i < count ? DateTimeFields(flashTime).Append(flashTime.Millisecond).Append(distance).Append(direction)
                                      : new object[] { 0, 0, 0, 0, 0 });
        }
        fields.AddRange(new object[] { distance, warning ? 1 : 0, alert ? 1 : 0, ++sequence });
        return Line(fields.ToArray());
    }
}
