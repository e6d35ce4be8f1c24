// Small replacement for the Vonage .NET SDK, which no registry here serves, written from the program's calls
// (src/SMSVonage.cs). It sends an SMS and reads the account balance through Vonage's SMS REST API at
// rest.nexmo.com and builds its results from the replies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Web.Script.Serialization;
using Vonage.Accounts;
using Vonage.Messaging;
using Vonage.Request;

namespace Vonage
{
    public class VonageClient
    {
        static readonly HttpClient http = new HttpClient { BaseAddress = new Uri("https://rest.nexmo.com/") };

        public SmsClient SmsClient { get; }
        public AccountClient AccountClient { get; }

        public VonageClient(Credentials credentials)
        {
            SmsClient = new SmsClient(credentials);
            AccountClient = new AccountClient(credentials);
        }

        /// <summary>
        /// Returns the JSON object of the reply. A reply with an error status is thrown as HttpRequestException. A
        /// connection that cannot be made is thrown as AggregateException &gt; HttpRequestException &gt; WebException
        /// with a name-resolution or connect-failure status, as .NET Framework's HttpClient gives it.
        /// </summary>
        internal static Dictionary<string, object> Call(HttpRequestMessage request)
        {
            HttpResponseMessage response;
            try
            {
                response = http.SendAsync(request).Result;
            }
            catch (AggregateException ae) when (ae.InnerException is HttpRequestException hre && hre.InnerException is SocketException se)
            {
                var status = se.SocketErrorCode is SocketError.HostNotFound or SocketError.TryAgain or SocketError.NoData
                    ? WebExceptionStatus.NameResolutionFailure : WebExceptionStatus.ConnectFailure;
                throw new AggregateException(new HttpRequestException(hre.Message, new WebException(se.Message, se, status, null)));
            }
            var text = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException("Vonage replied " + (int)response.StatusCode + " " + response.ReasonPhrase + ": " + text);
            return (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(text);
        }
    }
}

namespace Vonage.Request
{
    public class Credentials
    {
        internal string ApiKey { get; private set; }
        internal string ApiSecret { get; private set; }

        public static Credentials FromApiKeyAndSecret(string apiKey, string apiSecret)
        {
            return new Credentials { ApiKey = apiKey, ApiSecret = apiSecret };
        }
    }
}

namespace Vonage.Messaging
{
    /// <summary>
    /// Only Unicode is defined in this stub, while the Vonage SDK's SmsType also offers other types
    /// such as Text and Binary.
    /// </summary>
    public enum SmsType { Unicode }

    public class SendSmsRequest
    {
        public string From { get; set; }
        public string To { get; set; }
        public SmsType Type { get; set; }
        public string Text { get; set; }
    }

    public class SendSmsResponse
    {
        public SmsResponseMessage[] Messages { get; internal set; }
    }

    /// <summary>
    /// One part of a sent message as the reply reports it. Status "0" means accepted; any other status comes with
    /// an ErrorText.
    /// </summary>
    public class SmsResponseMessage
    {
        public string To { get; internal set; }
        public string MessageId { get; internal set; }
        public string Status { get; internal set; }
        public string RemainingBalance { get; internal set; }
        public string MessagePrice { get; internal set; }
        public string Network { get; internal set; }
        public string ErrorText { get; internal set; }
        public string AccountRef { get; internal set; }
    }

    public class SmsClient
    {
        readonly Credentials credentials;

        internal SmsClient(Credentials credentials)
        {
            this.credentials = credentials;
        }

        public SendSmsResponse SendAnSms(SendSmsRequest request)
        {
            var reply = VonageClient.Call(new HttpRequestMessage(HttpMethod.Post, "sms/json")
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["api_key"] = credentials.ApiKey,
                    ["api_secret"] = credentials.ApiSecret,
                    ["from"] = request.From,
                    ["to"] = request.To,
                    ["type"] = request.Type.ToString().ToLowerInvariant(),
                    ["text"] = request.Text,
                })
            });
            var messages = reply.TryGetValue("messages", out var list) ? (object[])list : new object[0];
            return new SendSmsResponse
            {
                Messages = messages.Cast<Dictionary<string, object>>().Select(m => new SmsResponseMessage
                {
                    To = Field(m, "to"),
                    MessageId = Field(m, "message-id"),
                    Status = Field(m, "status"),
                    RemainingBalance = Field(m, "remaining-balance"),
                    MessagePrice = Field(m, "message-price"),
                    Network = Field(m, "network"),
                    ErrorText = Field(m, "error-text"),
                    AccountRef = Field(m, "account-ref"),
                }).ToArray()
            };
        }

        static string Field(Dictionary<string, object> message, string name)
        {
            return message.TryGetValue(name, out var value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
        }
    }
}

namespace Vonage.Accounts
{
    public class Balance
    {
        public decimal Value { get; internal set; }
    }

    public class AccountClient
    {
        readonly Credentials credentials;

        internal AccountClient(Credentials credentials)
        {
            this.credentials = credentials;
        }

        public Balance GetAccountBalance()
        {
            var reply = VonageClient.Call(new HttpRequestMessage(HttpMethod.Get, "account/get-balance?api_key="
                + Uri.EscapeDataString(credentials.ApiKey) + "&api_secret=" + Uri.EscapeDataString(credentials.ApiSecret)));
            return new Balance { Value = Convert.ToDecimal(reply["value"], CultureInfo.InvariantCulture) };
        }
    }
}
