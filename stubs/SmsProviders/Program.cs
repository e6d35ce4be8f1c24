// Stand-in for the SMS providers' web services, for runs and tests on this machine only.
// It is an HTTPS proxy on 127.0.0.1: it accepts CONNECT for the providers' hosts (Twilio's api.twilio.com and
// tls-test.twilio.com, and the hosts that the Vonage, TextMagic and IntelliSMS replacements in stubs/SmsSdks call),
// ends TLS with a certificate per host from its own authority (made by stubs/sms-providers.sh) and answers the
// providers' REST requests itself. It checks credentials against the accounts file, records every accepted
// message in the outbox file (one JSON object a line), works each balance out as the starting credit less the
// price of each recorded message, and answers a status fetch from the recorded message. It answers one request per
// connection, so no client keeps a connection to it across a restart.
// Usage: dotnet SmsProviders.dll <port, 0 for any free one> <certificate folder> <accounts file> <outbox file>
using System.Globalization;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

// Each non-comment line of the accounts file gives five whitespace-separated fields: provider,
// name, secret, starting credit and price per message. The accept loop gives each connection its
// own task. Serve reads the CONNECT line, picks the certificate for that host and completes the
// TLS handshake. It then reads one request, adds form fields over query parameters of the same
// name and passes the request to the handler for the host. The outbox file is the only store; the
// gate lock serializes its reads and appends, so numbered ids and balances stay consistent across
// concurrent connections.
var inv = CultureInfo.InvariantCulture;
var certDir = args[1];
var outboxFile = args[3];
var accounts = File.ReadAllLines(args[2]).Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#')
    .Select(l => l.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries))
    .Select(f => new Account(f[0], f[1], f[2], decimal.Parse(f[3], inv), decimal.Parse(f[4], inv))).ToList();
var certs = new[] { "api.twilio.com", "tls-test.twilio.com", "rest.nexmo.com", "rest.textmagic.com", "www.intellisoftware.co.uk" }
    .ToDictionary(h => h, h => X509Certificate2.CreateFromPemFile(Path.Combine(certDir, h + ".crt"), Path.Combine(certDir, h + ".key")));
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var gate = new object();

var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client));
}

async Task Serve(TcpClient client)
{
    using var _ = client;
    try
    {
        var net = client.GetStream();
        var target = (await ReadLine(net) ?? "").Split(' ');
        await ReadHeaders(net);
        var host = target.Length == 3 && target[0] == "CONNECT" && target[1].EndsWith(":443") ? target[1][..^4] : "";
        if (!certs.TryGetValue(host, out var cert))
        {
            await net.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
            return;
        }
        await net.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
        using var tls = new SslStream(net);
        await tls.AuthenticateAsServerAsync(cert);
        if (await ReadLine(tls) is { Length: > 0 } line)
        {
            var request = line.Split(' ');
            var headers = await ReadHeaders(tls);
            if (headers.TryGetValue("expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                await tls.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
            var body = new byte[headers.TryGetValue("content-length", out var length) ? int.Parse(length) : 0];
            await tls.ReadExactlyAsync(body);
            var path = request[1].Split('?', 2);
            var parameters = Parse(path.Length > 1 ? path[1] : "");
            if (headers.TryGetValue("content-type", out var type) && type.StartsWith("application/x-www-form-urlencoded"))
                foreach (var p in Parse(Encoding.UTF8.GetString(body))) parameters[p.Key] = p.Value;
            var r = new Request(request[0], path[0], parameters, headers);
            var (status, contentType, text) = host switch
            {
                "tls-test.twilio.com" => (200, "text/plain", "TLS connection to " + host + " established"),
                "api.twilio.com" => Twilio(r),
                "rest.nexmo.com" => Vonage(r),
                "rest.textmagic.com" => TextMagic(r),
                _ => IntelliSms(r),
            };
            Console.WriteLine($"{host} {r.Method} {r.Path} -> {status}");
            var reply = Encoding.UTF8.GetBytes(text);
            await tls.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {status} {(HttpStatusCode)status}\r\nContent-Type: {contentType}; charset=utf-8\r\nContent-Length: {reply.Length}\r\nConnection: close\r\n\r\n"));
            await tls.WriteAsync(reply);
        }
    }
    catch (Exception ex)
    {
        Console.Error.WriteLine("connection ended: " + ex.Message);
    }
}

// Twilio REST API 2010-04-01: HTTP Basic with Account SID and Auth Token, form fields To, From, Body.
(int, string, string) Twilio(Request r)
{
    var m = Regex.Match(r.Path, @"^/2010-04-01/Accounts/([^/]+)/(Messages\.json|Messages/([^/]+)\.json|Balance\.json)$");
    var auth = Encoding.UTF8.GetString(Convert.FromBase64String(r.Headers.TryGetValue("authorization", out var a) && a.StartsWith("Basic ") ? a[6..] : "")).Split(':', 2);
    var account = Find("twilio", auth[0], auth.Length > 1 ? auth[1] : null);
    if (!m.Success) return TwilioError(404, 20404, "The requested resource " + r.Path + " was not found");
    if (account == null || m.Groups[1].Value != account.Name) return TwilioError(401, 20003, "Authenticate");
    if (r.Method == "POST" && m.Groups[2].Value == "Messages.json")
    {
        string to = r.Get("To"), from = r.Get("From"), body = r.Get("Body");
        // Here both From and Body are required, whereas Twilio also accepts MessagingServiceSid in
        // place of From and MediaUrl in place of Body.
        if (to == "") return TwilioError(400, 21604, "A 'To' phone number is required.");
        if (from == "") return TwilioError(400, 21603, "A 'From' phone number is required.");
        if (body == "") return TwilioError(400, 21602, "Message body is required.");
        return (201, "application/json", TwilioMessage(Record(account, from, to, body, "SM" + Guid.NewGuid().ToString("N")), "queued"));
    }
    if (r.Method == "GET" && m.Groups[3].Success)
    {
        var sent = Outbox(account).FirstOrDefault(s => s.id == m.Groups[3].Value);
        return sent == null ? TwilioError(404, 20404, "The requested resource " + r.Path + " was not found") : (200, "application/json", TwilioMessage(sent, "sent"));
    }
    if (r.Method == "GET" && m.Groups[2].Value == "Balance.json")
        return (200, "application/json", Json(new Dictionary<string, object> { ["account_sid"] = account.Name, ["balance"] = Balance(account).ToString(inv), ["currency"] = "USD" }));
    return TwilioError(405, 20004, "Method not allowed");

    (int, string, string) TwilioError(int status, int code, string message) => (status, "application/json", Json(new Dictionary<string, object>
        { ["code"] = code, ["message"] = message, ["more_info"] = "https://www.twilio.com/docs/errors/" + code, ["status"] = status }));

    // A fetched message is always reported here as sent with num_segments 1, whereas Twilio
    // reports its current delivery status and the number of segments its body needs.
    string TwilioMessage(Sent s, string status)
    {
        var date = s.time.ToString("ddd, dd MMM yyyy HH:mm:ss '+0000'", inv);
        return Json(new Dictionary<string, object?>
        {
            ["sid"] = s.id, ["account_sid"] = s.account, ["from"] = s.from, ["to"] = s.to, ["body"] = s.text, ["status"] = status,
            ["direction"] = "outbound-api", ["api_version"] = "2010-04-01", ["num_segments"] = "1",
            ["price"] = status == "sent" ? (-account.Price).ToString(inv) : null, ["price_unit"] = "USD",
            ["date_created"] = date, ["date_updated"] = date, ["date_sent"] = status == "sent" ? date : null,
            ["error_code"] = null, ["error_message"] = null, ["uri"] = $"/2010-04-01/Accounts/{s.account}/Messages/{s.id}.json",
        });
    }
}

// Vonage SMS API (rest.nexmo.com): api_key and api_secret as parameters; a send is refused in its reply's status.
(int, string, string) Vonage(Request r)
{
    var account = Find("vonage", r.Get("api_key"), r.Get("api_secret"));
    if (r.Path == "/sms/json" && r.Method == "POST")
    {
        string from = r.Get("from"), to = r.Get("to"), text = r.Get("text");
        var reply = account == null ? new Dictionary<string, object> { ["status"] = "4", ["error-text"] = "Bad Credentials" }
            : from == "" || to == "" || text == "" ? new Dictionary<string, object> { ["status"] = "2", ["error-text"] = "Missing " + (from == "" ? "from" : to == "" ? "to" : "text") }
            : new Dictionary<string, object>
            {
                ["to"] = to, ["message-id"] = Record(account, from, to, text, Guid.NewGuid().ToString("N")[..16].ToUpperInvariant()).id, ["status"] = "0",
                ["remaining-balance"] = Balance(account).ToString(inv), ["message-price"] = account.Price.ToString(inv),
            };
        // message-count is always 1 here, whereas Vonage answers a text too long for one SMS with
        // one entry for each part it sends.
        return (200, "application/json", Json(new Dictionary<string, object> { ["message-count"] = "1", ["messages"] = new[] { reply } }));
    }
    if (r.Path == "/account/get-balance" && r.Method == "GET")
        return account == null ? (401, "application/json", Json(new Dictionary<string, object> { ["error-code"] = "401", ["error-code-label"] = "authentication failed" }))
            : (200, "application/json", Json(new Dictionary<string, object> { ["value"] = Balance(account), ["autoReload"] = false }));
    return (404, "application/json", Json(new Dictionary<string, object> { ["error-code"] = "404", ["error-code-label"] = "not found" }));
}

// TextMagic REST API v2: headers X-TM-Username and X-TM-Key; form fields text, phones (comma separated), from.
(int, string, string) TextMagic(Request r)
{
    var account = Find("textmagic", r.Headers.GetValueOrDefault("x-tm-username"), r.Headers.GetValueOrDefault("x-tm-key"));
    if (account == null) return TextMagicError(401, "Invalid username or API key");
    if (r.Path == "/api/v2/messages" && r.Method == "POST")
    {
        var phones = r.Get("phones").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (phones.Length == 0 || r.Get("text") == "") return TextMagicError(400, "Validation Failed");
        // Numeric ids, as TextMagic's are; the session takes the number of its first message.
        var ids = phones.Select(p => int.Parse(Record(account, r.Get("from"), p, r.Get("text"), null).id)).ToArray();
        var single = ids.Length == 1;
        return (201, "application/json", Json(new Dictionary<string, object?>
        {
            ["id"] = ids[0], ["href"] = (single ? "/api/v2/messages/" : "/api/v2/sessions/") + ids[0], ["type"] = single ? "message" : "session",
            ["sessionId"] = ids[0], ["bulkId"] = null, ["messageId"] = single ? ids[0] : null, ["scheduleId"] = null,
        }));
    }
    if (r.Path == "/api/v2/user" && r.Method == "GET")
        return (200, "application/json", Json(new Dictionary<string, object>
        {
            ["id"] = accounts.IndexOf(account) + 1, ["username"] = account.Name, ["balance"] = Balance(account),
            ["currency"] = new Dictionary<string, object> { ["id"] = "GBP", ["htmlSymbol"] = "&pound;" },
        }));
    return TextMagicError(404, "Not found");

    (int, string, string) TextMagicError(int code, string message) =>
        (code, "application/json", Json(new Dictionary<string, object> { ["code"] = code, ["message"] = message }));
}

// IntelliSMS HTTP interface: accesskey and secretkey as parameters; plain-text replies, "ERR:code" on refusal.
(int, string, string) IntelliSms(Request r)
{
    var account = Find("intellisms", r.Get("accesskey"), r.Get("secretkey"));
    if (r.Path != "/smsgateway/sendmsg.aspx" && r.Path != "/smsgateway/getbalance.aspx") return (404, "text/plain", "ERR:NOT_FOUND");
    if (account == null) return (200, "text/plain", "ERR:LOGIN_INVALID");
    if (r.Path == "/smsgateway/getbalance.aspx") return (200, "text/plain", "BALANCE:" + Balance(account).ToString("0", inv));
    var to = r.Get("to").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    if (to.Length == 0 || r.Get("text") == "") return (200, "text/plain", "ERR:PARAMETER_MISSING");
    return (200, "text/plain", string.Join("\n", to.Select(n => n + ",ID:" + Record(account, r.Get("from"), n, r.Get("text"), Guid.NewGuid().ToString("N")).id)));
}

Account? Find(string provider, string? name, string? secret) =>
    accounts.FirstOrDefault(a => a.Provider == provider && a.Name == name && a.Secret == secret);

decimal Balance(Account account) => account.Credit - Outbox(account).Count() * account.Price;

List<Sent> Outbox(Account account)
{
    lock (gate)
        return (File.Exists(outboxFile) ? File.ReadAllLines(outboxFile) : [])
            .Select(l => JsonSerializer.Deserialize<Sent>(l)!).Where(s => s.provider == account.Provider && s.account == account.Name).ToList();
}

// A null id takes the next number of the outbox.
Sent Record(Account account, string from, string to, string text, string? id)
{
    lock (gate)
    {
        id ??= ((File.Exists(outboxFile) ? File.ReadLines(outboxFile).Count() : 0) + 1).ToString(inv);
        var sent = new Sent(account.Provider, account.Name, from, to, text, id, DateTime.UtcNow);
        File.AppendAllText(outboxFile, JsonSerializer.Serialize(sent, json) + "\n");
        return sent;
    }
}

string Json(object value) => JsonSerializer.Serialize(value, json);

static Dictionary<string, string> Parse(string form) => form.Split('&', StringSplitOptions.RemoveEmptyEntries)
    .Select(p => p.Split('=', 2)).GroupBy(p => WebUtility.UrlDecode(p[0]))
    .ToDictionary(g => g.Key, g => WebUtility.UrlDecode(g.Last().Length > 1 ? g.Last()[1] : ""));

static async Task<string?> ReadLine(Stream stream)
{
    var bytes = new List<byte>();
    var one = new byte[1];
    while (await stream.ReadAsync(one) == 1 && one[0] != '\n') bytes.Add(one[0]);
    return bytes.Count == 0 && one[0] != '\n' ? null : Encoding.Latin1.GetString(bytes.ToArray()).TrimEnd('\r');
}

static async Task<Dictionary<string, string>> ReadHeaders(Stream stream)
{
    var headers = new Dictionary<string, string>();
    while (await ReadLine(stream) is { Length: > 0 } line)
        if (line.IndexOf(':') is var colon and > 0) headers[line[..colon].Trim().ToLowerInvariant()] = line[(colon + 1)..].Trim();
    return headers;
}

record Account(string Provider, string Name, string Secret, decimal Credit, decimal Price);

record Sent(string provider, string account, string from, string to, string text, string id, DateTime time);

record Request(string Method, string Path, Dictionary<string, string> Parameters, Dictionary<string, string> Headers)
{
    public string Get(string name) => Parameters.GetValueOrDefault(name) ?? "";
}
