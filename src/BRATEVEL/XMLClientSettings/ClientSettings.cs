/*
 * Plain data holders with no behaviour of their own. One value type holds client connection
 * settings: two ports, a flag with an optional fixed server address, a user name and a password
 * hash. A named host class carries the same values as settable properties. A second value type
 * holds miscellaneous options and two TimeSpan bounds. Nothing here validates or converts any
 * value.
 */
using System.Windows.Forms;

namespace BRATEVEL.XMLClientSettings
{
    /// <summary>
    /// As a struct, assignment copies all six fields; a default instance has zero ports, a false
    /// flag and null strings.
    /// </summary>
    public struct ClientNetworkSettings
    {
        public int _broadcastPort;
        public int _connectionPort;
        public bool _specifyServerAddress;
        public string _specifiedServerAddress;

        public string _networkUserName;
        public string _networkPasswordHash;

        public ClientNetworkSettings(int broadcastPort, int connectionPort, bool specifyServerAddress,
            string specifiedServerAddress, string networkUserName, string networkPasswordHash)
        {
            _broadcastPort = broadcastPort;
            _connectionPort = connectionPort;
            _specifyServerAddress = specifyServerAddress;
            _specifiedServerAddress = specifiedServerAddress;
            _networkUserName = networkUserName;
            _networkPasswordHash = networkPasswordHash;
        }
    }

    public class GoodHost
    {
        /// <summary>
        /// Leaves Name as the empty string from its initializer, both ports at zero, the flag false
        /// and the other strings null.
        /// </summary>
        public GoodHost()
        {
        }
        /// <summary>
        /// After name, the parameters follow the same order as the ClientNetworkSettings
        /// constructor.
        /// </summary>
        public GoodHost(string name, int broadcastPort, int connectionPort, bool specifyServerAddress, string specifiedServerAddress,
            string userName, string passwordHash)
        {
            Name = name;
            SpecifyServerAddress = specifyServerAddress;
            BroadcastPort = broadcastPort;
            ConnectionPort = connectionPort;
            SpecifiedServerAddress = specifiedServerAddress;
            UserName = userName;
            PasswordHash = passwordHash;
        }
        
        public string Name { get; set; } = "";
        public int BroadcastPort { get; set; }
        public int ConnectionPort { get; set; }
        public bool SpecifyServerAddress { get; set; }
        public string SpecifiedServerAddress { get; set; }
        public string UserName { get; set; }
        public string PasswordHash { get; set; }
    }

    /// <summary>
    /// Value type with public fields: LanguageName is passed by ref.
    /// </summary>
    public struct MiscSettings
    {
        public bool PopupOnFault;
        public bool StopAllMessages;
        public bool StopAllSMSMessages;
        public bool StopAllEMailMessages;
        public bool AutoStartProgram;
        public bool AutoStartMinimised;
        public string LanguageName;
        public string MessageBTDLocation;
        public string MessageExtraText;
        /// <summary>
        /// A default MiscSettings holds TimeSpan.Zero in both bounds, false in every flag and null
        /// in every string.
        /// </summary>
        public System.TimeSpan TimeControlFrom;
        public System.TimeSpan TimeControlUntil;
        public string SMSServiceProviderName;
    }
}
