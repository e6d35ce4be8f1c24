// Small replacement for the IntelliSMS .NET SDK (IntelliSoftware), which no registry here serves, written from the
// program's calls (src/SMSIntelliSMS.cs). It sends a Unicode message and reads the balance through IntelliSMS's
// HTTPS gateway at www.intellisoftware.co.uk and builds its results from the plain-text replies.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace IntelliSoftware
{
    public class IntelliSMS
    {
        static readonly HttpClient http = new HttpClient { BaseAddress = new Uri("https://www.intellisoftware.co.uk/smsgateway/") };

        public string AccessKey { get; set; }
        public string SecretKey { get; set; }

        /// <summary>
        /// The gateway answers one line per number: "number,ID:message id", or "number,ERR:code" for a number it
        /// refused.
        /// </summary>
        public SendStatusCollection SendUnicodeMsg(StringCollection to, string text, string from)
        {
            var reply = Call("sendmsg.aspx", new Dictionary<string, string> { ["to"] = string.Join(",", to.Cast<string>()), ["text"] = text, ["from"] = from });
            var statuses = new SendStatusCollection();
            foreach (var line in reply.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = line.Split(new[] { ',' }, 2);
                var result = parts[parts.Length - 1];
                var sent = result.StartsWith("ID:");
                statuses.Add(new SendStatus
                {
                    To = parts.Length > 1 ? parts[0] : to[0],
                    MessageId = sent ? result.Substring(3) : "",
                    ResultCode = sent ? "OK" : result.Substring(result.IndexOf(':') + 1),
                });
            }
            return statuses;
        }

        public int GetBalance()
        {
            var reply = Call("getbalance.aspx", new Dictionary<string, string>());
            if (!reply.StartsWith("BALANCE:"))
                throw new IntelliSMSException("IntelliSMS balance reply not understood: " + reply, "BAD_REPLY");
            return int.Parse(reply.Substring(8), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Posts the parameters with the keys and returns the reply text. A refusal ("ERR:code") is thrown as
        /// IntelliSMSException with that code; a failed request as IntelliSMSException holding a WebException, whose
        /// status is name-resolution or connect failure when no connection could be made.
        /// </summary>
        string Call(string page, Dictionary<string, string> parameters)
        {
            parameters["accesskey"] = AccessKey;
            parameters["secretkey"] = SecretKey;
            HttpResponseMessage response;
            try
            {
                response = http.PostAsync(page, new FormUrlEncodedContent(parameters)).Result;
            }
            catch (AggregateException ae)
            {
                var ex = ae.InnerException;
                var status = !(ex.InnerException is SocketException se) ? WebExceptionStatus.UnknownError
                    : se.SocketErrorCode is SocketError.HostNotFound or SocketError.TryAgain or SocketError.NoData
                    ? WebExceptionStatus.NameResolutionFailure : WebExceptionStatus.ConnectFailure;
                throw new IntelliSMSException("IntelliSMS request failed: " + ex.Message, "REQUEST_FAILED", new WebException(ex.Message, ex, status, null));
            }
            var text = response.Content.ReadAsStringAsync().Result.Trim();
            if (!response.IsSuccessStatusCode)
                throw new IntelliSMSException("IntelliSMS replied " + (int)response.StatusCode + ": " + text, "HTTP_" + (int)response.StatusCode,
                    new WebException("IntelliSMS replied " + (int)response.StatusCode, WebExceptionStatus.ProtocolError));
            if (text.StartsWith("ERR:"))
                throw new IntelliSMSException("IntelliSMS refused the request: " + text, text.Substring(4));
            return text;
        }
    }

    public class IntelliSMSException : Exception
    {
        public string ResultCode { get; }

        internal IntelliSMSException(string message, string resultCode, Exception innerException = null) : base(message, innerException)
        {
            ResultCode = resultCode;
        }
    }

    public class SendStatusCollection
    {
        readonly List<SendStatus> statuses = new List<SendStatus>();

        public int Count => statuses.Count;

        public SendStatus this[int index] => statuses[index];

        internal void Add(SendStatus status)
        {
            statuses.Add(status);
        }
    }

    public class SendStatus
    {
        public string To { get; internal set; }
        public string MessageId { get; internal set; }
        public string ResultCode { get; internal set; }
    }
}
