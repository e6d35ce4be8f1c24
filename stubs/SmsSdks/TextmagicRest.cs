// Small replacement for the TextMagic C# SDK (TextmagicRest), which no registry here serves, written from the
// program's calls (src/SMSTextMagicApi.cs). It sends a message and reads the user (balance and currency) through
// TextMagic's REST API v2 at rest.textmagic.com and builds its results from the replies.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Script.Serialization;
using TextmagicRest.Model;

namespace TextmagicRest
{
    /// <summary>
    /// Code is the error code of the reply, or its HTTP status; 0 when the request got no reply at all.
    /// </summary>
    public class ClientException : Exception
    {
        public int Code { get; }

        internal ClientException(string message, int code, Exception innerException = null) : base(message, innerException)
        {
            Code = code;
        }
    }

    public class Client
    {
        static readonly HttpClient http = new HttpClient { BaseAddress = new Uri("https://rest.textmagic.com/api/v2/") };

        readonly string userName;
        readonly string token;

        public Client(string userName, string token)
        {
            this.userName = userName;
            this.token = token;
        }

        public SendingResult SendMessage(SendingOptions options)
        {
            var form = new Dictionary<string, string> { ["text"] = options.Text, ["phones"] = string.Join(",", options.Phones ?? new string[0]) };
            if (!string.IsNullOrEmpty(options.From))
                form["from"] = options.From;
            var error = Call(HttpMethod.Post, "messages", new FormUrlEncodedContent(form), out var reply);
            if (error != null)
                return new SendingResult { ClientException = error };
            var href = reply.TryGetValue("href", out var h) ? (string)h : null;
            return new SendingResult
            {
                Success = true,
                Id = Number(reply, "id"),
                Href = href,
                Type = reply.TryGetValue("type", out var type) ? (string)type : null,
                SessionId = Number(reply, "sessionId"),
                BulkId = Number(reply, "bulkId"),
                MessageId = Number(reply, "messageId"),
                ScheduleId = Number(reply, "scheduleId"),
                // The collection the new resource is in, from "/api/v2/messages/12": "messages".
                ResourceClass = href?.Split('/') is { Length: > 3 } parts ? parts[3] : null,
            };
        }

        public User GetUser()
        {
            var error = Call(HttpMethod.Get, "user", null, out var reply);
            if (error != null)
                return new User { ClientException = error };
            var currency = (Dictionary<string, object>)reply["currency"];
            return new User { Success = true, Balance = Convert.ToDouble(reply["balance"]), Currency = new Currency { Id = (string)currency["id"] } };
        }

        /// <summary>
        /// Returns null and the reply's JSON object when the request succeeded, or the service's refusal as a
        /// ClientException. A request that got no reply is thrown as ClientException with code 0.
        /// </summary>
        ClientException Call(HttpMethod method, string path, HttpContent content, out Dictionary<string, object> reply)
        {
            var request = new HttpRequestMessage(method, path) { Content = content };
            request.Headers.Add("X-TM-Username", userName);
            request.Headers.Add("X-TM-Key", token);
            HttpResponseMessage response;
            try
            {
                response = http.SendAsync(request).Result;
            }
            catch (AggregateException ae)
            {
                throw new ClientException("System error. Request error. " + ae.InnerException.Message, 0, ae.InnerException);
            }
            var text = response.Content.ReadAsStringAsync().Result;
            try
            {
                reply = new JavaScriptSerializer().DeserializeObject(text) as Dictionary<string, object>;
            }
            catch (ArgumentException)
            {
                reply = null;
            }
            if (response.IsSuccessStatusCode && reply != null)
                return null;
            return new ClientException(reply != null && reply.TryGetValue("message", out var message) ? (string)message : text,
                reply != null && reply.TryGetValue("code", out var code) ? Convert.ToInt32(code) : (int)response.StatusCode);
        }

        static int Number(Dictionary<string, object> reply, string name)
        {
            return reply.TryGetValue(name, out var value) && value != null ? Convert.ToInt32(value) : 0;
        }
    }
}

namespace TextmagicRest.Model
{
    public class SendingOptions
    {
        public string From { get; set; }
        public string[] Phones { get; set; }
        public string Text { get; set; }
    }

    public class SendingResult
    {
        public bool Success { get; internal set; }
        public ClientException ClientException { get; internal set; }
        public int Id { get; internal set; }
        public string Href { get; internal set; }
        public string Type { get; internal set; }
        public int SessionId { get; internal set; }
        public int BulkId { get; internal set; }
        public int MessageId { get; internal set; }
        public int ScheduleId { get; internal set; }
        public string ResourceClass { get; internal set; }
    }

    public class User
    {
        public bool Success { get; internal set; }
        public ClientException ClientException { get; internal set; }
        public double Balance { get; internal set; }
        public Currency Currency { get; internal set; }
    }

    public class Currency
    {
        public string Id { get; internal set; }
    }
}
