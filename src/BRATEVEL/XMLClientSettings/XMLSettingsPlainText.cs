/*
 * Saves and loads client settings as one namespaced XML file in a given folder: miscellaneous
 * options, users, the network connection and a list of previously used hosts. Write emits the four
 * sections in a fixed order under a root element that carries a FileVersion attribute. Read first
 * checks the root name, namespace and version without validation. It then reloads the file through
 * a validating reader, whose schema the GenerateXMLSchema methods build in memory, and copies each
 * section into the caller's objects. The network password hash and each host's password hash pass
 * through a repeating-key XOR with the constructor's key, while user hashes and keys are stored as
 * plain Base64.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using LW_Messenger;

namespace BRATEVEL.XMLClientSettings
{
    /// <summary>
    /// Holds only the folder and the XOR key, and every read or write opens the file afresh, so one
    /// instance can serve repeated saves and loads.
    /// </summary>
    internal class XMLSettingsPlainText
    {
        /// <summary>
        /// Folder that XMLFilePath combines with ClientXMLFileName, used for both reading and
        /// writing.
        /// </summary>
        private readonly string _xMLFileFolderPath;
        /// <summary>
        /// Key for LocalHashEncrypt and LocalHashDecrypt; when it is null or empty, the password
        /// hashes are written and read back unchanged.
        /// </summary>
        private readonly byte[] _keyBytes;

        /// <summary>
        /// Namespace of the root element and, through the schema's targetNamespace, of every child
        /// element; ReadSettingsXMLFileVersion rejects a root in any other namespace.
        /// </summary>
        private const string bratevelNameSpace = "http://www.bratevel.example/LWMSettingsPlainText";
        private const string rootNodeName = "LWMSettingsPlainText";
        private const string schemaTypePrefix = "xs";
        private const string schemaNameSpace = "http://www.w3.org/2001/XMLSchema";

        /// <summary>
        /// The setter is private, so every instance reads and writes the same file name inside
        /// whatever folder it was given.
        /// </summary>
        public static string ClientXMLFileName { get; private set; } = "SettingsPlainText.xml";

        /// <summary>
        /// Stores the array reference as given, so later changes to the caller's array change how
        /// the password hashes are masked.
        /// </summary>
        public XMLSettingsPlainText(string xMLFileFolderPath, byte[] keyBytes)
        {
            _xMLFileFolderPath = xMLFileFolderPath;
            _keyBytes = keyBytes;
        }

        /// <summary>
        /// Gets the current XML settings file path
        /// </summary>
        /// <returns>File path</returns>
        public static string XMLFilePath(string xMLFileFolderPath)
        {
            // Path.Combine joins the folder and the fixed file name, adding a directory separator
            // only when the folder does not already end in one.
            return Path.Combine(xMLFileFolderPath, ClientXMLFileName);
        }

        /// <summary>
        /// Write out the current settings to the XML file
        /// </summary>
        public void Write(MiscSettings miscSettings, List<User> users, ClientNetworkSettings networkSettings, List<GoodHost> previousHosts)
        {
            // Must stay exactly "1.0": the generated schema enumerates only that value for
            // FileVersion, and Read maps it to case 1.
            string documentVersion = "1.0";

            string xMLFilePath;
            //get the xml file path
            xMLFilePath = XMLFilePath(_xMLFileFolderPath);

            // XmlWriter.Create replaces any existing file at the path; indentation affects layout
            // only, because the later XmlDocument loads drop insignificant whitespace.
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = "  " };
            using (XmlWriter writer = XmlWriter.Create(xMLFilePath, settings))
            {
                // Child elements are written without a namespace argument, so they fall under the
                // default namespace in scope here, which the schema's qualified element form
                // requires.
                writer.WriteStartElement(rootNodeName, bratevelNameSpace);
                writer.WriteAttributeString("FileVersion", documentVersion);
                writer.WriteAttributeString("xmlns", bratevelNameSpace);

                // The section order must match the xs:sequence in GenerateXMLSchemaWrite, or the
                // next Read fails validation.
                WriteMiscSettings(writer, miscSettings);
                WriteUsers(writer, users);
                WriteNetworkParams(writer, networkSettings);
                WritePreviousHosts(writer, previousHosts);

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the twelve values in the same order as the sequence in
        /// GenerateXMLSchemaWriteMiscSettings; XmlConvert writes booleans as "true" or "false",
        /// which is the xs:boolean form.
        /// </summary>
        public void WriteMiscSettings(XmlWriter writer, MiscSettings miscSettings)
        {
            writer.WriteStartElement("MiscSettings");
            writer.WriteElementString("PopupOnFault", XmlConvert.ToString(miscSettings.PopupOnFault));
            writer.WriteElementString("StopAllMessages", XmlConvert.ToString(miscSettings.StopAllMessages));
            writer.WriteElementString("StopAllSMSMessages", XmlConvert.ToString(miscSettings.StopAllSMSMessages));
            writer.WriteElementString("StopAllEMailMessages", XmlConvert.ToString(miscSettings.StopAllEMailMessages));
            // The AutoStartProgram property is stored under the element name AutoStartEnabled, and
            // ReadMiscSettingsXMLVersion1 maps it back the same way.
            writer.WriteElementString("AutoStartEnabled", XmlConvert.ToString(miscSettings.AutoStartProgram));
            writer.WriteElementString("AutoStartMinimised", XmlConvert.ToString(miscSettings.AutoStartMinimised));
            writer.WriteElementString("Language", miscSettings.LanguageName);
            writer.WriteElementString("MessageBTDLocation", miscSettings.MessageBTDLocation);
            writer.WriteElementString("MessageExtraText", miscSettings.MessageExtraText);
            // XmlConvert writes a TimeSpan as xs:duration text, so 8 hours 30 minutes becomes
            // "PT8H30M", matching the duration type in the schema.
            writer.WriteElementString("TimeControlFrom", XmlConvert.ToString(miscSettings.TimeControlFrom));
            writer.WriteElementString("TimeControlUntil", XmlConvert.ToString(miscSettings.TimeControlUntil));
            writer.WriteElementString("SMSServiceProviderName", miscSettings.SMSServiceProviderName);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one User element per list entry, in list order. The order matters because
        /// ReadUsersXMLVersion1 requires the first child to be named System. The schema also
        /// requires at least two User elements, although nothing here checks the count.
        /// </summary>
        private void WriteUsers(XmlWriter writer, List<User> users)
        {
            writer.WriteStartElement("Users");
            foreach (User currentUser in users)
            {
                writer.WriteStartElement("User");
                writer.WriteElementString("UserName", currentUser.UserName);

                // A null hash is written as the Base64 of an empty array, so the element is still
                // present as the schema requires; it reads back as an empty array, not null.
                if (currentUser.PasswordHash == null) { writer.WriteElementString("PasswordHash", Convert.ToBase64String(new byte[0])); }
                else { writer.WriteElementString("PasswordHash", Convert.ToBase64String(currentUser.PasswordHash)); }

                if (currentUser.EncryptedEncryptionKey == null)
                {
                    writer.WriteElementString("EncryptedKey", Convert.ToBase64String(new byte[0]));
                }
                else
                {
                    writer.WriteElementString("EncryptedKey",
                        Convert.ToBase64String(currentUser.EncryptedEncryptionKey));
                }

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads fields of ClientNetworkSettings directly. The password hash must be valid Base64
        /// text, because LocalHashEncrypt decodes it before masking.
        /// </summary>
        public void WriteNetworkParams(XmlWriter writer, ClientNetworkSettings networkSettings)
        {
            writer.WriteStartElement("Network");
            writer.WriteElementString("BroadcastPort", XmlConvert.ToString(networkSettings._broadcastPort));
            writer.WriteElementString("ConnectionPort", XmlConvert.ToString(networkSettings._connectionPort));
            writer.WriteElementString("SpecifyServerAddress", XmlConvert.ToString(networkSettings._specifyServerAddress));
            writer.WriteElementString("SpecifiedServerAddress", networkSettings._specifiedServerAddress);
            writer.WriteElementString("NetworkUserName", networkSettings._networkUserName);
            // Stores the XOR-masked form of the hash; ReadNetworkParamsXMLVersion1 unmasks it with
            // LocalHashDecrypt using the same key.
            writer.WriteElementString("NetworkPasswordHash", LocalHashEncrypt(networkSettings._networkPasswordHash));
            writer.WriteEndElement();
        }

        /// <summary>
        /// An empty list produces an empty PreviousHosts element, which the schema allows through
        /// minOccurs 0 on Host.
        /// </summary>
        private void WritePreviousHosts(XmlWriter writer, List<GoodHost> previousHosts)
        {
            writer.WriteStartElement("PreviousHosts");
            foreach (GoodHost currentHost in previousHosts)
            {
                writer.WriteStartElement("Host");
                writer.WriteElementString("Name", currentHost.Name);
                writer.WriteElementString("BroadcastPort", XmlConvert.ToString(currentHost.BroadcastPort));
                writer.WriteElementString("ConnectionPort", XmlConvert.ToString(currentHost.ConnectionPort));
                writer.WriteElementString("SpecifyServerAddress", XmlConvert.ToString(currentHost.SpecifyServerAddress));
                writer.WriteElementString("SpecifiedServerAddress", currentHost.SpecifiedServerAddress);
                writer.WriteElementString("UserName", currentHost.UserName);
                // Masks each host's hash just like the network hash, so the file never holds these
                // hashes in their original Base64 form when a key is set.
                writer.WriteElementString("PasswordHash", LocalHashEncrypt(currentHost.PasswordHash));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Read in the current settings from the XML file
        /// </summary>
        /// <returns></returns>
        public void Read(ref MiscSettings miscSettings, ref List<User> users, ref ClientNetworkSettings networkSettings, List<GoodHost> previousHosts, out bool xMLFileMissing)
        {
            //get the xml file path
            string xMLFile = XMLFilePath(_xMLFileFolderPath);

            //if file does not exist
            if (!File.Exists(xMLFile))
            {
                //try to write out what we have
                Write(miscSettings, users, networkSettings, previousHosts);
                //set the flag
                xMLFileMissing = true;
                //and return
                return;
            }
            //clear the file missing flag
            xMLFileMissing = false;

            //get the file version
            double fileVersion;
            // This is reached only when the file exists; a missing file is instead created from
            // the caller's current values, which are left unchanged. Example: "1.0" parses to 1.0
            // and truncates to 1, selecting case 1. Text such as "1.5" would also reach case 1 but
            // then fails schema validation, since only "1.0" is enumerated. Non-numeric text
            // throws here.
            if (!double.TryParse(ReadSettingsXMLFileVersion(xMLFile), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fileVersion))
            {
                //throw an exception
                throw new ArgumentException("Client settings invalid value", @"FileVersion");
            }

            //depending on the file version
            switch ((int)fileVersion)
            {
                // The lists are filled in place, not replaced. Hosts therefore reach the caller
                // even though Read takes previousHosts by value and passes its own parameter by
                // ref.
                case 1:
                    //read in the values
                    ReadSettingsXMLVersion1(xMLFile, ref miscSettings, ref users, ref networkSettings, ref previousHosts);
                    break;
                default:
                    //throw an exception
                    throw new ArgumentException("Client settings invalid value", @"FileVersion");
            }
        }

        /// <summary>
        /// Loads the file once without validation just to check the root name, namespace and
        /// FileVersion attribute, so a foreign file is rejected before the schema load. Malformed
        /// XML throws from Load.
        /// </summary>
        public string ReadSettingsXMLFileVersion(string filePath)
        {
            // This document is discarded after the checks; ReadSettingsXMLVersion1 loads the file
            // again with validation.
            XmlDocument workingXMLDoc = new XmlDocument();

            //now we load the current config file
            using (XmlReader reader = XmlReader.Create(filePath))
            {
                workingXMLDoc.Load(reader);
            }

            //check the root node name
            if (workingXMLDoc.DocumentElement.Name != rootNodeName)
            {
                //throw an exception
                throw new ArgumentException("Client settings invalid value", rootNodeName);
            }
            //check the xml file name space
            if (workingXMLDoc.DocumentElement.NamespaceURI != bratevelNameSpace)
            {
                //throw an exception
                throw new ArgumentException("Client settings invalid value", @"LWMSettingsPlainText Name Space");
            }

            //get the version number reference
            XmlAttribute fileVersionNode = workingXMLDoc.DocumentElement.GetAttributeNode("FileVersion");
            // FileVersion is looked up with no namespace, matching attributeFormDefault
            // unqualified in the generated schema.
            if (fileVersionNode == null)
            {
                //throw an exception
                throw new ArgumentException("Client settings invalid value", @"FileVersion");
            }

            //return the file version
            return fileVersionNode.InnerText;
        }

        /// <summary>
        /// Read in version 1 client  settings from the xml file
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="miscSettings"></param>
        /// <param name="users"></param>
        /// <param name="networkSettings"></param>
        /// <param name="previousHosts"></param>
        public void ReadSettingsXMLVersion1(string filePath, ref MiscSettings miscSettings, ref List<User> users, ref ClientNetworkSettings networkSettings, ref List<GoodHost> previousHosts)
        {
            // Create a new validating reader
            XmlReaderSettings settings = new XmlReaderSettings();

            //get the xml schema
            XmlSchema settingsSchema;
            // Wrapping keeps the schema failure as the inner exception, which separates a problem
            // building the schema from a problem in the settings file.
            try
            {
                settingsSchema = GetSchema();
            }
            catch (Exception e)
            {
                throw new Exception("Error getting settings schema:", e);
            }
            //add the schema to the validator
            settings.Schemas.Add(settingsSchema);
            //set the event handler
            settings.ValidationEventHandler += Settings_ValidationEventHandler;
            //enable warnings
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            //set the type
            settings.ValidationType = ValidationType.Schema;

            //now we load the current config file
            XmlDocument workingXMLDoc = new XmlDocument();
            // Validation runs while Load reads. Settings_ValidationEventHandler throws on the
            // first warning or error, so Load stops and none of the caller's objects are touched.
            using (XmlReader reader = XmlReader.Create(filePath, settings))
            {
                workingXMLDoc.Load(reader);
            }

            //get the root node reference
            XmlNode rootNode = workingXMLDoc.DocumentElement;

            //process each section in turn
            ReadMiscSettingsXMLVersion1(rootNode["MiscSettings"], ref miscSettings);
            // Each section element is declared once with default occurrence in the schema, so
            // after validation these indexers find an element rather than returning null.
            ReadUsersXMLVersion1(rootNode["Users"], ref users);
            ReadNetworkParamsXMLVersion1(rootNode["Network"], ref networkSettings);
            ReadPreviousHostsXMLVersion1(rootNode["PreviousHosts"], ref previousHosts);
        }

        /// <summary>
        /// Overwrites every misc property. XmlConvert accepts the forms the writer produced and
        /// also "1" or "0" for booleans, which xs:boolean allows.
        /// </summary>
        private void ReadMiscSettingsXMLVersion1(XmlNode miscSettingsNode, ref MiscSettings miscSettings)
        {
            miscSettings.PopupOnFault = XmlConvert.ToBoolean(miscSettingsNode["PopupOnFault"].InnerText);
            miscSettings.StopAllMessages = XmlConvert.ToBoolean(miscSettingsNode["StopAllMessages"].InnerText);
            miscSettings.StopAllSMSMessages = XmlConvert.ToBoolean(miscSettingsNode["StopAllSMSMessages"].InnerText);
            miscSettings.StopAllEMailMessages = XmlConvert.ToBoolean(miscSettingsNode["StopAllEMailMessages"].InnerText);
            miscSettings.AutoStartProgram = XmlConvert.ToBoolean(miscSettingsNode["AutoStartEnabled"].InnerText);
            miscSettings.AutoStartMinimised = XmlConvert.ToBoolean(miscSettingsNode["AutoStartMinimised"].InnerText);
            miscSettings.LanguageName = miscSettingsNode["Language"].InnerText;
            miscSettings.MessageBTDLocation = miscSettingsNode["MessageBTDLocation"].InnerText;
            miscSettings.MessageExtraText = miscSettingsNode["MessageExtraText"].InnerText;
            // Parses xs:duration text back into a TimeSpan, so "PT8H30M" becomes 8 hours 30
            // minutes.
            miscSettings.TimeControlFrom = XmlConvert.ToTimeSpan(miscSettingsNode["TimeControlFrom"].InnerText);
            miscSettings.TimeControlUntil = XmlConvert.ToTimeSpan(miscSettingsNode["TimeControlUntil"].InnerText);
            miscSettings.SMSServiceProviderName = miscSettingsNode["SMSServiceProviderName"].InnerText;
        }

        /// <summary>
        /// Adds to the list without clearing it, so any users already present stay ahead of those
        /// read from the file.
        /// </summary>
        private void ReadUsersXMLVersion1(XmlNode usersNode, ref List<User> users)
        {
            for (int i = 0; i < usersNode.ChildNodes.Count; i++)
            {
                XmlNode currentXmlNode = usersNode.ChildNodes[i];
                // Skips non-element children such as XML comments; whitespace nodes are not kept
                // by the default XmlDocument load.
                if (currentXmlNode.Name != @"User")
                {
                    continue; //If we have not encountered a User node -> skip node
                }

                // Here we have encountered a User node
                User user = new User
                {
                    UserName = currentXmlNode["UserName"].InnerText,
                    PasswordHash = Convert.FromBase64String(currentXmlNode["PasswordHash"].InnerText),
                    EncryptedEncryptionKey = Convert.FromBase64String(currentXmlNode["EncryptedKey"].InnerText)
                };

                // The index counts every child node, so the check applies only when the very first
                // child is a User. Children ordered System, Guest pass, while Guest, System throws
                // here.
                if ((i == 0) && (user.UserName != "System"))
                {
                    throw new ArgumentException("Database missing system user");
                }
                // Accepted users are added in file order, so the System user ends up after any
                // users already in the list.
                users.Add(user);
            }
        }

        /// <summary>
        /// XmlConvert.ToInt32 throws an OverflowException for an xs:integer value outside the Int32
        /// range, even though the schema accepts it.
        /// </summary>
        private void ReadNetworkParamsXMLVersion1(XmlNode networkNode, ref ClientNetworkSettings networkSettings)
        {
            networkSettings._broadcastPort = XmlConvert.ToInt32(networkNode["BroadcastPort"].InnerText);
            networkSettings._connectionPort = XmlConvert.ToInt32(networkNode["ConnectionPort"].InnerText);
            networkSettings._specifyServerAddress = XmlConvert.ToBoolean(networkNode["SpecifyServerAddress"].InnerText);
            networkSettings._specifiedServerAddress = networkNode["SpecifiedServerAddress"].InnerText;
            networkSettings._networkUserName = networkNode["NetworkUserName"].InnerText;
            // LocalHashDecrypt undoes the XOR applied by WriteNetworkParams only with the same
            // key; a different key gives different bytes without any error.
            networkSettings._networkPasswordHash = LocalHashDecrypt(networkNode["NetworkPasswordHash"].InnerText);
        }

        /// <summary>
        /// Adds to the existing list in file order, like ReadUsersXMLVersion1. Unlike the users, a
        /// host can be dropped here when its saved address is not a valid IP address.
        /// </summary>
        private void ReadPreviousHostsXMLVersion1(XmlNode previousHostsNode, ref List<GoodHost> previousHosts)
        {
            for (int i = 0; i < previousHostsNode.ChildNodes.Count; i++)
            {
                XmlNode currentXmlNode = previousHostsNode.ChildNodes[i];
                if (currentXmlNode.Name != @"Host")
                {
                    continue; //If we have not encountered a Host node -> skip node
                }

                // Here we have encountered a Host node
                GoodHost host = new GoodHost
                {
                    Name = currentXmlNode["Name"].InnerText,
                    BroadcastPort = XmlConvert.ToInt32(currentXmlNode["BroadcastPort"].InnerText),
                    ConnectionPort = XmlConvert.ToInt32(currentXmlNode["ConnectionPort"].InnerText),
                    SpecifyServerAddress = XmlConvert.ToBoolean(currentXmlNode["SpecifyServerAddress"].InnerText)
                };

                //clear any spaces and get rid of empty strings
                string savedAddress = currentXmlNode["SpecifiedServerAddress"].InnerText.Trim();
                // The address is trimmed first. An empty address keeps the entry with "" stored.
                // Text that IPAddress.TryParse rejects drops the whole Host entry through
                // continue. A valid address is stored in IPAddress.ToString form, so an IPv6
                // address with leading zeros comes back compressed.
                if (savedAddress != "")
                {
                    //check it is a veridiable ip address
                    if(!IPAddress.TryParse(savedAddress, out IPAddress specifiedAddress))
                    {
                        //bad ip address - so skip entry
                        continue;
                    }
                    //use the normalised version
                    host.SpecifiedServerAddress = specifiedAddress.ToString();
                }
                else { host.SpecifiedServerAddress = ""; }
                
                host.UserName = currentXmlNode["UserName"].InnerText;
                // Unmasks the host hash with the same XOR as the network hash; text that is not
                // Base64 throws a FormatException and ends the whole read.
                host.PasswordHash = LocalHashDecrypt(currentXmlNode["PasswordHash"].InnerText);

                // Only entries that passed the address check reach this point.
                previousHosts.Add(host);
            }
        }

        /// <summary>
        /// Generate the client settings schema
        /// </summary>
        /// <returns>Settings xml schema</returns>
        private XmlSchema GetSchema()
        {
            // Produce the schema in memory. Use MemoryStream and loopback.
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            // The schema is built from code rather than a file, so any change to the Write methods
            // must be matched in the GenerateXMLSchema methods.
            XmlSchema settingsSchema;

            // The schema is serialised to memory and parsed back, because XmlSchemaSet.Add takes
            // it from a reader.
            MemoryStream stream = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(stream, GetXmlWriterSettings()))
            {
                GenerateXMLSchemaWrite(writer);
            }
            // The position must return to the start, because the writer leaves it at the end and
            // the reader would otherwise find no content.
            stream.Flush();
            // Set back to start
            stream.Position = 0;
            // XmlSchemaSet.Add requires the schema's targetNamespace to equal bratevelNameSpace
            // and returns the parsed schema, which ReadSettingsXMLVersion1 adds to its reader
            // settings.
            using (XmlReader reader = XmlReader.Create(stream))
            {
                // Add the schema to set
                settingsSchema = schemaSet.Add(bratevelNameSpace, reader);
            }
            return settingsSchema;
        }

        /// <summary>
        /// Gets the XML writer settings
        /// </summary>
        /// <returns></returns>
        private XmlWriterSettings GetXmlWriterSettings()
        {
            return new XmlWriterSettings { Indent = true, IndentChars = "  " };
        }

        private void GenerateXMLSchemaWrite(XmlWriter writer)
        {
            // With elementFormDefault qualified, every nested element must be in the target
            // namespace. With attributeFormDefault unqualified, the FileVersion attribute carries
            // no namespace.
            writer.WriteStartElement(schemaTypePrefix, "schema", schemaNameSpace);
            writer.WriteAttributeString("attributeFormDefault", @"unqualified");
            writer.WriteAttributeString("elementFormDefault", @"qualified");
            writer.WriteAttributeString("targetNamespace", bratevelNameSpace);
            // This default namespace declaration lets the unprefixed type name "FileVersionType"
            // resolve to the type declared in the target namespace.
            writer.WriteAttributeString("xmlns", bratevelNameSpace);

            // The named simple type is declared at the top level, so the FileVersion attribute
            // declaration can refer to it by name.
            GenerateXMLSchemaWriteFileVersionType(writer);

            // Declares the root element: a complexType holding a sequence of the four sections,
            // followed by the required FileVersion attribute.
            writer.WriteStartElement(schemaTypePrefix, @"element", null);
            writer.WriteAttributeString("name", rootNodeName);
            writer.WriteStartElement(schemaTypePrefix, @"complexType", null);
            writer.WriteStartElement(schemaTypePrefix, @"sequence", null);
            GenerateXMLSchemaWriteMiscSettings(writer);
            GenerateXMLSchemaWriteUsers(writer);
            GenerateXMLSchemaWriteNetworkParams(writer);
            GenerateXMLSchemaWritePreviousHosts(writer);
            writer.WriteEndElement();
            // Attribute declarations must follow the content model inside a complexType, which is
            // why FileVersion is written after the sequence closes.
            GenerateXMLSchemaWriteFileVersion(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.Close();
        }

        /// <summary>
        /// Restricts FileVersion to the single string "1.0"; supporting another version needs
        /// another enumeration here and another case in Read.
        /// </summary>
        private void GenerateXMLSchemaWriteFileVersionType(XmlWriter writer)
        {
            writer.WriteStartElement(schemaTypePrefix, @"simpleType", null);
            writer.WriteAttributeString("name", @"FileVersionType");
            writer.WriteStartElement(schemaTypePrefix, @"restriction", null);
            writer.WriteAttributeString("base", @"xs:string");

            // The match is on the exact string, so "1" or "1.00" fail validation even though Read
            // would parse them as version 1.
            writer.WriteStartElement(schemaTypePrefix, @"enumeration", null);
            writer.WriteAttributeString("value", @"1.0");
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write a non sequenced element schema out
        /// </summary>
        /// <param name="writer">Xml schema writer</param>
        /// <param name="elementName">element name</param>
        /// <param name="elementType">base element type</param>
        private void WriteSimpleElementSchema(XmlWriter writer, string elementName, string elementType)
        {
            // Declares an element of a built-in XSD type; with no minOccurs or maxOccurs written,
            // XSD requires exactly one occurrence.
            writer.WriteStartElement(schemaTypePrefix, @"element", null);
            writer.WriteAttributeString("name", elementName);
            writer.WriteAttributeString("type", @"xs:" + elementType);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write a non sequenced element schema out
        /// </summary>
        /// <param name="writer">Xml schema writer</param>
        /// <param name="elementName">element name</param>
        /// <param name="elementType">base element type</param>
        /// <param name="minOccurs">specify if a minimum occurs of 0 is allowed for the element</param>
        private void WriteSimpleElementSchema(XmlWriter writer, string elementName, string elementType, int minOccurs)
        {
            // Same declaration with an explicit minOccurs; a value of 0 makes the element
            // optional, while maxOccurs stays at the XSD default of one.
            writer.WriteStartElement(schemaTypePrefix, @"element", null);
            writer.WriteAttributeString("name", elementName);
            writer.WriteAttributeString("type", @"xs:" + elementType);
            writer.WriteAttributeString("minOccurs", XmlConvert.ToString(minOccurs));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Adds an explicit numeric maxOccurs, so an unbounded maximum cannot be expressed through
        /// this overload.
        /// </summary>
        private void WriteSimpleElementSchema(XmlWriter writer, string elementName, string elementType, int minOccurs, int maxOccurs)
        {
            writer.WriteStartElement(schemaTypePrefix, @"element", null);
            writer.WriteAttributeString("name", elementName);
            writer.WriteAttributeString("type", @"xs:" + elementType);
            writer.WriteAttributeString("minOccurs", XmlConvert.ToString(minOccurs));
            writer.WriteAttributeString("maxOccurs", XmlConvert.ToString(maxOccurs));
            writer.WriteEndElement();
        }

        /// <summary>
        /// The XSD default applies when the element is present but empty. The element itself stays
        /// required because no minOccurs is written.
        /// </summary>
        private void WriteSimpleElementSchemaDefault(XmlWriter writer, string elementName, string elementType, bool defaultValue)
        {
            writer.WriteStartElement(schemaTypePrefix, @"element", null);
            writer.WriteAttributeString("name", elementName);
            writer.WriteAttributeString("type", @"xs:" + elementType);
            writer.WriteAttributeString("default", XmlConvert.ToString(defaultValue));
            writer.WriteEndElement();
        }

        /// <summary>
        /// The attribute is required, so a root without FileVersion fails validation as well as the
        /// earlier check in ReadSettingsXMLFileVersion.
        /// </summary>
        private void GenerateXMLSchemaWriteFileVersion(XmlWriter writer)
        {
            writer.WriteStartElement(schemaTypePrefix, @"attribute", null);
            writer.WriteAttributeString("name", @"FileVersion");
            writer.WriteAttributeString("type", @"FileVersionType");
            writer.WriteAttributeString("use", @"required");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Element names, order and types here must match WriteMiscSettings and
        /// ReadMiscSettingsXMLVersion1 exactly.
        /// </summary>
        private void GenerateXMLSchemaWriteMiscSettings(XmlWriter writer)
        {
            writer.WriteStartElement(schemaTypePrefix, @"element", null);
            writer.WriteAttributeString("name", @"MiscSettings");
            writer.WriteStartElement(schemaTypePrefix, @"complexType", null);
            writer.WriteStartElement(schemaTypePrefix, @"sequence", null);
            WriteSimpleElementSchema(writer, "PopupOnFault", "boolean");
            WriteSimpleElementSchema(writer, "StopAllMessages", "boolean");
            WriteSimpleElementSchema(writer, "StopAllSMSMessages", "boolean");
            WriteSimpleElementSchema(writer, "StopAllEMailMessages", "boolean");
            WriteSimpleElementSchema(writer, "AutoStartEnabled", "boolean");
            WriteSimpleElementSchema(writer, "AutoStartMinimised", "boolean");
            WriteSimpleElementSchema(writer, "Language", "string");
            WriteSimpleElementSchema(writer, "MessageBTDLocation", "string");
            WriteSimpleElementSchema(writer, "MessageExtraText", "string");
            // The duration type matches the XmlConvert TimeSpan format used for both writing and
            // reading.
            WriteSimpleElementSchema(writer, "TimeControlFrom", "duration");
            WriteSimpleElementSchema(writer, "TimeControlUntil", "duration");
            WriteSimpleElementSchema(writer, "SMSServiceProviderName", "string");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }


        /// <summary>
        /// Users holds a sequence of User elements, each with UserName, PasswordHash and
        /// EncryptedKey as strings, so the Base64 text is not checked by the schema.
        /// </summary>
        private void GenerateXMLSchemaWriteUsers(XmlWriter writer)
        {
            writer.WriteStartElement(schemaTypePrefix, @"element", null);
            writer.WriteAttributeString("name", @"Users");
            writer.WriteStartElement(schemaTypePrefix, @"complexType", null);
            writer.WriteStartElement(schemaTypePrefix, @"sequence", null);
            writer.WriteStartElement(schemaTypePrefix, @"element", null);
            writer.WriteAttributeString("name", @"User");
            // A file with fewer than two User elements fails validation on read.
            writer.WriteAttributeString("minOccurs", @"2");
            writer.WriteAttributeString("maxOccurs", @"unbounded");
            writer.WriteStartElement(schemaTypePrefix, @"complexType", null);
            writer.WriteStartElement(schemaTypePrefix, @"sequence", null);
            WriteSimpleElementSchema(writer, "UserName", "string");
            WriteSimpleElementSchema(writer, "PasswordHash", "string");
            WriteSimpleElementSchema(writer, "EncryptedKey", "string");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Network holds six required elements, in the same order that WriteNetworkParams writes
        /// them.
        /// </summary>
        private void GenerateXMLSchemaWriteNetworkParams(XmlWriter writer)
        {
            writer.WriteStartElement(schemaTypePrefix, @"element", null);
            writer.WriteAttributeString("name", @"Network");
            writer.WriteStartElement(schemaTypePrefix, @"complexType", null);
            writer.WriteStartElement(schemaTypePrefix, @"sequence", null);
            // xs:integer has no range limit, so the Int32 bound is enforced only by
            // XmlConvert.ToInt32 when reading.
            WriteSimpleElementSchema(writer, "BroadcastPort", "integer");
            WriteSimpleElementSchema(writer, "ConnectionPort", "integer");
            WriteSimpleElementSchema(writer, "SpecifyServerAddress", "boolean");
            WriteSimpleElementSchema(writer, "SpecifiedServerAddress", "string");
            WriteSimpleElementSchema(writer, "NetworkUserName", "string");
            WriteSimpleElementSchema(writer, "NetworkPasswordHash", "string");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// PreviousHosts is required, but it may be empty.
        /// </summary>
        private void GenerateXMLSchemaWritePreviousHosts(XmlWriter writer)
        {
            writer.WriteStartElement(schemaTypePrefix, @"element", null);
            writer.WriteAttributeString("name", @"PreviousHosts");
            writer.WriteStartElement(schemaTypePrefix, @"complexType", null);
            writer.WriteStartElement(schemaTypePrefix, @"sequence", null);
            writer.WriteStartElement(schemaTypePrefix, @"element", null);
            writer.WriteAttributeString("name", @"Host");
            // minOccurs 0 lets an empty host list validate.
            writer.WriteAttributeString("minOccurs", @"0");
            writer.WriteAttributeString("maxOccurs", @"unbounded");
            writer.WriteStartElement(schemaTypePrefix, @"complexType", null);
            writer.WriteStartElement(schemaTypePrefix, @"sequence", null);
            WriteSimpleElementSchema(writer, "Name", "string");
            WriteSimpleElementSchema(writer, "BroadcastPort", "integer");
            WriteSimpleElementSchema(writer, "ConnectionPort", "integer");
            WriteSimpleElementSchema(writer, "SpecifyServerAddress", "boolean");
            WriteSimpleElementSchema(writer, "SpecifiedServerAddress", "string");
            WriteSimpleElementSchema(writer, "UserName", "string");
            WriteSimpleElementSchema(writer, "PasswordHash", "string");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }


        /// <summary>
        /// Because a handler is attached, schema problems are reported here instead of throwing
        /// directly, and the ReportValidationWarnings flag also routes warnings here. Both
        /// severities throw, so even a warning aborts the load.
        /// </summary>
        private void Settings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            switch (e.Severity)
            {
                case XmlSeverityType.Warning:
                    throw new ArgumentException("XML Validation Critical error: " + e.Message);
                case XmlSeverityType.Error:
                    throw new ArgumentException("XML Validation Critical error: " + e.Message);
            }
        }

        /// <summary>
        /// Decodes the Base64 hash, XORs each byte with the key repeated cyclically, and re-encodes
        /// the result. With a 3-byte key, byte 4 is XORed with key byte 1, because 4 % 3 = 1.
        /// </summary>
        private string LocalHashEncrypt(string hash)
        {
            // A null argument throws an ArgumentNullException, and text that is not Base64 throws
            // a FormatException, which ends the whole write.
            byte[] tempHashBytes = Convert.FromBase64String(hash);

            // With a null or empty key the loop is skipped, and the output is the input bytes
            // re-encoded.
            if (_keyBytes != null && _keyBytes.Length > 0)
            {
                for (int i = 0; i < tempHashBytes.Length; i++)
                {
                    // The modulo wraps the key index, so a hash longer than the key reuses the key
                    // from its start.
                    tempHashBytes[i] ^= _keyBytes[i % _keyBytes.Length];
                }
            }

            return Convert.ToBase64String(tempHashBytes);
        }

        /// <summary>
        /// Identical to LocalHashEncrypt: XOR with the same key byte twice restores the original
        /// byte, so this reverses the masking.
        /// </summary>
        private string LocalHashDecrypt(string encryptedHash)
        {
            byte[] tempHashBytes = Convert.FromBase64String(encryptedHash);

            if (_keyBytes != null && _keyBytes.Length > 0)
            {
                for (int i = 0; i < tempHashBytes.Length; i++)
                {
                    tempHashBytes[i] ^= _keyBytes[i % _keyBytes.Length];
                }
            }

            // Returns the unmasked hash as Base64, the same form that LocalHashEncrypt received.
            return Convert.ToBase64String(tempHashBytes);
        }
    }
}
