/*
 * Turns comma-separated text messages from the server into updates of the BTD configuration,
 * system status, alert and warning flags, and connection state, and holds the main form's
 * translation helpers. MessageHandler splits each message, looks up its first field in
 * commandTable (filled by MessageHandlerInit), checks the field count and calls the matching Cmd
 * handler. Decode failures are logged, not thrown. The BTDConnected setter resets alert, warning
 * and module-info state on disconnect, and restarts module-info requests on reconnect. The
 * translation helpers build lookup keys from a prefix plus a tag, and several depend on the shared
 * languageTagPrefix set just before them.
 */
using BRATEVEL.BTD.Common;
using BRATEVEL.BTD.Server;

using MimeKit;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Management;
using System.Net.Http;
using System.Security.Cryptography;
using System.Windows.Forms;

using Twilio;
using Twilio.Rest.Api.V2010.Account;

using Vonage;
using Vonage.Messaging;
using Vonage.Request;
using MailKit;

namespace LW_Messenger
{
	public partial class LWMessenger : Form, IFormAlignment
	{
		//******************************
		public bool AlertActive
		{
			get
			{
				// Reads as active only when the licence is activated too, so an unlicensed install
				// never reports an alert even if the stored flag is set.
				return (_AlertActive && LicenceActivated);
			}
			set
			{
				// While the BTD is not connected the stored flag is forced to false, whatever
				// value is assigned.
				if (BTDConnected)
				{
					_AlertActive = value;
				}
				else
				{
					_AlertActive = false;
				}
				// The checkbox mirrors the stored flag, not the licence-gated getter, so it can
				// show checked while the getter returns false.
				OverrideAlertCheckBox.Checked = _AlertActive;
			}
		}
		//******************************
		public bool WarningActive
		{
			get
			{
				// Same gating as AlertActive: the stored warning flag counts only with an
				// activated licence.
				return (_WarningActive && LicenceActivated);
			}
			set
			{
				if (BTDConnected)
				{
					_WarningActive = value;
				}
				else
				{
					_WarningActive = false;
				}
				OverrideWarningCheckBox.Checked = _WarningActive;
			}
		}
		//******************************
		// Message Handler

		void MessageHandlerInit()
		{
			// Each entry pairs a first-field command name with the count of fields expected after
			// it. Names ending in ':' must arrive with the colon as part of the first
			// comma-separated field.
			commandTable = new Dictionary<string, CommandDef>();
			CommandTableAdd("READ-END", 0, new CmdHandler(CmdREADEND));
			CommandTableAdd("BTD-CONFIG", 35, new CmdHandler(CmdBTDCONFIG));
			CommandTableAdd("NFDATA:", 14, new CmdHandler(CmdNFDATA));
			CommandTableAdd("FDATA:", 37, new CmdHandler(CmdFDATA));
			CommandTableAdd("STATUS:", 21, new CmdHandler(CmdSTATUS));
			CommandTableAdd("BTD-DISCONNECTED", 0, new CmdHandler(CmdBTDDISCONNECTED));
			CommandTableAdd("WARNING:", 5, new CmdHandler(CmdWARNING));
			CommandTableAdd("EEPROM", 3, new CmdHandler(CmdEEPROM));
			CommandTableAdd("ACK", 6, new CmdHandler(CmdACK));
			CommandTableAdd("LOCATION", 2, new CmdHandler(CmdLOCATION));
			CommandTableAdd("PASSWORD-ACCEPT", 1, new CmdHandler(CmdPASSWORDACCEPT));
			CommandTableAdd("PASSWORD-REJECT", 1, new CmdHandler(CmdPASSWORDREJECT));
			CommandTableAdd("RTC:", 2, new CmdHandler(CmdRTC));
			CommandTableAdd("HEARTBEAT", 0, new CmdHandler(CmdHEARTBEAT));
			CommandTableAdd("ADMIN-ACCEPT", 0, new CmdHandler(CmdADMINACCEPT));
			CommandTableAdd("ADMIN-REJECT", 1, new CmdHandler(CmdADMINREJECT));
			CommandTableAdd("CONNECT-ACCEPT", 0, new CmdHandler(CmdCONNECTACCEPT));
			CommandTableAdd("CONNECT-REJECT", 1, new CmdHandler(CmdCONNECTREJECT));
			CommandTableAdd("DISCONNECT", 0, new CmdHandler(CmdDISCONNECT));
			CommandTableAdd("OFFSET:", 1, new CmdHandler(CmdOFFSET));
			CommandTableAdd("SEARCHING", 0, new CmdHandler(CmdSEARCHING));
			CommandTableAdd("MODULE-INFO", 5, new CmdHandler(CmdMODULEINFO));
		}
		//******************************
		void CommandTableAdd(string CommandText, int NParams, CmdHandler CmdHandler)
		{
			// Dictionary.Add throws on a duplicate name, so each command can be registered only
			// once per table.
			commandTable.Add(CommandText, new CommandDef() { CmdName = CommandText, NParams = NParams, CmdHandler = CmdHandler });
		}
		//******************************
		public void MessageHandler(string Message)
		{
			//This method is delegated to handle received messages from server
			//It decodes the received message to get a command
			//and then calls the appropriate method to process the command
			if (Message.StartsWith("READ,"))
			{
				// READ messages skip the table lookup and the parameter-count check.
				CmdREAD(Message); //If a READ message then process that
			}
			else
			{
				//If not a read message then process the other commands, each command
				//has an associated method. The commandTable links the message strings
				//to the handler methods.

				string[] splitStrings = Message.Split(',');

				CommandDef cd;

				// Only an exact, case-sensitive match on the first field finds a handler, so
				// surrounding spaces or a different case are logged as a name error.
				if (commandTable.TryGetValue(splitStrings[0], out cd))
				{
					// The count excludes the command name itself. For example "LOCATION,1.5,2.5"
					// splits into 3 fields, 3 - 1 = 2 matches NParams 2. A negative NParams would
					// accept any count.
					if (cd.NParams < 0 || cd.NParams == splitStrings.Length - 1)
					{
						// Counted as good once name and count match, before decoding, so a message
						// whose handler later throws still counts.
						_lWServer.GoodMessageReceived();
						try
						{
							// Every handler here returns true, so decode problems reach the log
							// through the catch below as parse or index exceptions.
							if (!cd.CmdHandler(splitStrings))
							{
								_swDebugLogFile.Write("Rx Parameter Decode Error: " + splitStrings[0], 4);
							}
						}
						catch (Exception ex)
						{
							_swDebugLogFile.Write("Rx Parameter decode exception: " + splitStrings[0], ex, 4);
						}
					}
					else
					{
						_swDebugLogFile.Write("Rx Bad number of params Error: " + splitStrings[0], 4);
					}
				}
				else
				{
					_swDebugLogFile.Write("Rx Command Name Error: " + splitStrings[0], 4);
				}
			}
		}
		//******************************
		bool CmdREAD(string Message)
		{
			// Drops the five-character "READ," prefix.
			Message = Message.Substring(5, Message.Length - 5);
			return (true);
		}
		//******************************
		bool CmdREADEND(string[] splitStrings)
		{
			return (true);
		}
		//******************************
		bool CmdBTDCONFIG(string[] splitStrings)
		{
			// Set first because the AlertActive and WarningActive setters consult BTDConnected.
			// Boolean.Parse accepts "True" or "False" in any letter case.
			BTDConnected = Boolean.Parse(splitStrings[1]);
			// Integer fields are parsed with the invariant culture, so values must be plain digits
			// with an optional sign.
			btdConfiguration.ohRange = Int32.Parse(splitStrings[2], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.vRange = Int32.Parse(splitStrings[3], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.dRange = Int32.Parse(splitStrings[4], NumberStyles.Integer, CultureInfo.InvariantCulture);
			// Doubles use the invariant culture, so a decimal point is expected, not a comma. A
			// comma would have split the field anyway.
			btdConfiguration.latitude = double.Parse(splitStrings[6], CultureInfo.InvariantCulture);
			btdConfiguration.longitude = double.Parse(splitStrings[7], CultureInfo.InvariantCulture);
			btdConfiguration.pSnrSens = Int32.Parse(splitStrings[8], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.sSnrSens = Int32.Parse(splitStrings[9], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.PSRatioSens = Int32.Parse(splitStrings[10], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.chargedRainSens = Int32.Parse(splitStrings[11], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.elecFieldSens = Int32.Parse(splitStrings[12], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.dfSens = Int32.Parse(splitStrings[13], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.vicinFlashPerWarning = Int32.Parse(splitStrings[14], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.distFlashPerWarning = Int32.Parse(splitStrings[15], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.warningDelayPeriod = Int32.Parse(splitStrings[16], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.selfTestRelayOnTime = Int32.Parse(splitStrings[17], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.selfTestRelayOffTime = Int32.Parse(splitStrings[18], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.relayMode = Int32.Parse(splitStrings[19], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.mode1WarningActiveOn = Int32.Parse(splitStrings[20], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.mode1WarningActiveOff = Int32.Parse(splitStrings[21], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.mode1WarningPersPeriod = Int32.Parse(splitStrings[22], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.mode1AlertActiveOn = Int32.Parse(splitStrings[23], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.mode1AlertActiveOff = Int32.Parse(splitStrings[24], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.mode1AlertPersPeriod = Int32.Parse(splitStrings[25], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.mode2WarningPersPeriod = Int32.Parse(splitStrings[26], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.mode2AlertPersPeriod = Int32.Parse(splitStrings[27], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.cancellationOpLimit = Int32.Parse(splitStrings[28], NumberStyles.Integer, CultureInfo.InvariantCulture);
			// An "HHmmss" format carries no date, so the parsed DateTime takes the current date.
			// Only its time of day is meaningful.
			btdConfiguration.relayInactiveStartTime = DateTime.ParseExact(splitStrings[29], "HHmmss", CultureInfo.InvariantCulture);
			btdConfiguration.relayInactiveStopTime = DateTime.ParseExact(splitStrings[30], "HHmmss", CultureInfo.InvariantCulture);
			btdConfiguration.sensorID = Int32.Parse(splitStrings[31], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.configFlags = byte.Parse(splitStrings[33], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.operatingMode = Int32.Parse(splitStrings[34], NumberStyles.Integer, CultureInfo.InvariantCulture);
			btdConfiguration.siteCorrection = float.Parse(splitStrings[35], CultureInfo.InvariantCulture);
			// Reached only if every field above parsed. Any exception skips this call, and
			// MessageHandler logs it.
			_lWServer.ServerConnectComplete();
			return (true);
		}
		//******************************
		bool CmdNFDATA(string[] splitStrings)
		{
			//NFDATA,
			DateTime t = DateTime.ParseExact(splitStrings[2] + splitStrings[3], "yyyy-MM-ddHH:mm:ss",
                CultureInfo.InvariantCulture); //t=BTD time
			// BTD time comes from a date field and a time field joined with no separator to fit
			// "yyyy-MM-ddHH:mm:ss".
			CheckBTDTime(t);
			btdConfiguration.configFlags = byte.Parse(splitStrings[4], CultureInfo.InvariantCulture);
			btdConfiguration.operatingMode = Int32.Parse(splitStrings[5], CultureInfo.InvariantCulture);
			// In NFDATA the warning state is field 6 and the alert state is field 7. Only the
			// value 1 means active.
			int warningState = Int32.Parse(splitStrings[6], CultureInfo.InvariantCulture);
			int alertState = Int32.Parse(splitStrings[7], CultureInfo.InvariantCulture);
			// With the override box checked, server-reported states are ignored, leaving whatever
			// the user or code last set.
			if (!OverrideServerStatesCheckBox.Checked)
			{
                WarningActive = (warningState == 1);
				AlertActive = (alertState == 1);
			}
			systemStatus.system = Int32.Parse(splitStrings[8], CultureInfo.InvariantCulture);
			// Status words are hexadecimal without a "0x" prefix, so "1F" parses to 31.
			systemStatus.bsStatus = Int32.Parse(splitStrings[9], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			systemStatus.uicsStatus = Int32.Parse(splitStrings[10], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			systemStatus.bcbStatus = Int32.Parse(splitStrings[11], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			systemStatus.dfStatus = Int32.Parse(splitStrings[12], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			systemStatus.wasStatus = Int32.Parse(splitStrings[13], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			GoodBTDStatusReceived = true;
			return (true);
		}
		//******************************
		bool CmdFDATA(string[] splitStrings)
		{
			//FDATA,
			DateTime t = DateTime.ParseExact(splitStrings[2] + splitStrings[3], "yyyy-MM-ddHH:mm:ss", CultureInfo.InvariantCulture);
			CheckBTDTime(t);
			btdConfiguration.configFlags = byte.Parse(splitStrings[4], CultureInfo.InvariantCulture);
			// Fields 6 and 7 are not read here. Warning and alert come from fields 35 and 36
			// instead.
			int nFlashes = Int32.Parse(splitStrings[5], CultureInfo.InvariantCulture);
			systemStatus.system = Int32.Parse(splitStrings[8], CultureInfo.InvariantCulture);
			systemStatus.bsStatus = Int32.Parse(splitStrings[9], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			systemStatus.uicsStatus = Int32.Parse(splitStrings[10], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			systemStatus.bcbStatus = Int32.Parse(splitStrings[11], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			systemStatus.dfStatus = Int32.Parse(splitStrings[12], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			systemStatus.wasStatus = Int32.Parse(splitStrings[13], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			GoodBTDStatusReceived = true;
			if (nFlashes > 0)
			{
				FlashInfoStruct[] fI = new FlashInfoStruct[nFlashes];
				int f;
				// Each flash takes five fields: date, time, milliseconds, distance and direction.
				// Flash f therefore starts at 14 + 5f. Four flashes fill indices 14 to 33. A
				// larger count reads past the 38 fields, and the exception is logged by
				// MessageHandler.
				int x = 14; //start of flash time and flash distance
				for (f = 0; f < nFlashes; f++)
				{
					//date/time of each flash
					string flashDate = splitStrings[(x++)];
					string flashTime = splitStrings[(x++)];
					fI[f].flashTime = DateTime.ParseExact(flashDate + flashTime, "yyyy-MM-ddHH:mm:ss",
						CultureInfo.InvariantCulture);
					fI[f].flashMillisec = Int32.Parse(splitStrings[(x++)], CultureInfo.InvariantCulture);
					fI[f].flashDistance = Int32.Parse(splitStrings[(x++)], CultureInfo.InvariantCulture);
					fI[f].flashDirection = Int32.Parse(splitStrings[(x++)], CultureInfo.InvariantCulture);
				}
			}
			// Read after the flash loop, so a flash parse failure leaves alert and warning
			// unchanged for this message.
			int warningState = Int32.Parse(splitStrings[35], CultureInfo.InvariantCulture);
			int alertState = Int32.Parse(splitStrings[36], CultureInfo.InvariantCulture);
			if (!OverrideServerStatesCheckBox.Checked)
			{
                WarningActive = (warningState == 1);
                AlertActive = (alertState == 1);
			}
			return (true);
		}
		//******************************
		bool CmdSTATUS(string[] splitStrings)
		{

			//STATUS,
			DateTime t = DateTime.ParseExact(splitStrings[2] + splitStrings[3], "yyyy-MM-ddHH:mm:ss",

				CultureInfo.InvariantCulture);
			// Unlike NFDATA and FDATA, STATUS carries no alert or warning state, and its status
			// words start at field 6.
			CheckBTDTime(t);
			btdConfiguration.configFlags = byte.Parse(splitStrings[4], CultureInfo.InvariantCulture);
			btdConfiguration.operatingMode = Int32.Parse(splitStrings[5], CultureInfo.InvariantCulture);
			systemStatus.system = Int32.Parse(splitStrings[6], CultureInfo.InvariantCulture);
			systemStatus.bsStatus = Int32.Parse(splitStrings[7], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			systemStatus.uicsStatus = Int32.Parse(splitStrings[8], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			systemStatus.bcbStatus = Int32.Parse(splitStrings[9], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			systemStatus.dfStatus = Int32.Parse(splitStrings[10], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			systemStatus.wasStatus = Int32.Parse(splitStrings[11], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			GoodBTDStatusReceived = true;
			return (true);
		}
        //******************************
        bool CmdBTDDISCONNECTED(string[] splitStrings)
        {
			// Goes through the setter, which also clears alert and warning and queues module-info
			// requests for the next connection.
			BTDConnected = false;
			return (true);
		}
		//******************************
		bool CmdWARNING(string[] splitStrings)
		{
			//WARNING,
			int alertState = Int32.Parse(splitStrings[2], CultureInfo.InvariantCulture);
			int warningState = Int32.Parse(splitStrings[3], CultureInfo.InvariantCulture);
			// WARNING lists the alert state (field 2) before the warning state (field 3), the
			// reverse of NFDATA's order.
			if (!OverrideServerStatesCheckBox.Checked)
			{
                WarningActive = (warningState == 1);
                AlertActive = (alertState == 1);
			}
			return (true);
		}
		//******************************
		bool CmdEEPROM(string[] splitStrings)
		{
			return (true);
		}
		//******************************
		bool CmdACK(string[] splitStrings)
		{
			return (true);
		}
		//******************************
		bool CmdLOCATION(string[] splitStrings)
		{
			// Overwrites the position last set by BTD-CONFIG. The same invariant-culture decimal
			// rules apply.
			btdConfiguration.latitude = double.Parse(splitStrings[1], CultureInfo.InvariantCulture);
			btdConfiguration.longitude = double.Parse(splitStrings[2], CultureInfo.InvariantCulture);
			return (true);
		}
		//******************************
		bool CmdPASSWORDACCEPT(string[] splitStrings)
		{
			return (true);
		}
		//******************************
		bool CmdPASSWORDREJECT(string[] splitStrings)
		{
			return (true);
		}
		//******************************
		bool CmdRTC(string[] splitStrings)
		{
			// RTC time includes milliseconds (".fff"), unlike the status messages.
			DateTime t = DateTime.ParseExact(splitStrings[1] + splitStrings[2], "yyyy-MM-ddHH:mm:ss.fff", CultureInfo.InvariantCulture);
			CheckBTDTime(t);
			return (true);
		}
		//******************************
		bool CmdHEARTBEAT(string[] splitStrings)
		{
			// Its only effect is the GoodMessageReceived call MessageHandler makes before
			// dispatch.
			return (true);
		}
		//******************************
		bool CmdADMINACCEPT(string[] splitStrings)
		{
			return (true);
		}
		//******************************
		bool CmdADMINREJECT(string[] splitStrings)
		{
			return (true);
		}
		//******************************
		bool CmdCONNECTACCEPT(string[] splitStrings)
		{
			// The disconnect reason is cleared before the accepted call, so that call does not see
			// a reason left from an earlier disconnect.
			_lWServer.disconnectReason = LWServer.DisconnectReason.None;
			_lWServer.ServerConnectAccepted();
			return (true);
		}
		//******************************
		bool CmdCONNECTREJECT(string[] splitStrings)
		{
			_lWServer.AllowConnect = false; //Don't allow connection to the server on restarting this program this session
			// programChange is raised around the checkbox change, so its change handler
			// can tell a program update from a user click.
			programChange = true;
			AllowConnectCheckBox.Checked = false;
			programChange = false;
			// Only "BAD-USER" and "MAX-CLIENTS" get a report. Any other reason still disconnects,
			// with no message to the user.
			if (splitStrings[1] == "BAD-USER")
			{
                ReportBadUser();
			}
			else if (splitStrings[1] == "MAX-CLIENTS")
			{
                ReportTooManyClients();
			}
			// Runs after the reports, so the user is told why before the connection drops.
			_lWServer.ServerDisconnect(false);
			return (true);
		}
		//******************************
		bool CmdDISCONNECT(string[] splitStrings)
		{
			_lWServer.ServerDisconnect(false);
			return (true);
		}
		//******************************
		bool CmdOFFSET(string[] splitStrings)
		{
			return (true);
		}
		//******************************
		bool CmdMODULEINFO(string[] splitStrings)
		{
			// Field 1 selects the module. An index outside ModuleInfos is ignored for the update,
			// but the request counter below still advances.
			int i = Int32.Parse(splitStrings[1], CultureInfo.InvariantCulture);
			if (i >= 0 && i < ModuleInfo.ModuleInfos.Length)
			{
				// A field already holding "N/A" is kept as is. Only fields with another value take
				// the reported text.
				if (ModuleInfo.ModuleInfos[i].Version != "N/A")
				{
					ModuleInfo.ModuleInfos[i].Version = splitStrings[2];
				}
				if (ModuleInfo.ModuleInfos[i].SerialNumber != "N/A")
				{
					ModuleInfo.ModuleInfos[i].SerialNumber = splitStrings[3];
				}
				if (ModuleInfo.ModuleInfos[i].BuildDate != "N/A")
				{
					ModuleInfo.ModuleInfos[i].BuildDate = splitStrings[4];
				}
				if (ModuleInfo.ModuleInfos[i].PartNumber != "N/A")
				{
					ModuleInfo.ModuleInfos[i].PartNumber = splitStrings[5];
				}
			}
			// The licence is rechecked against module 0's serial number in upper case, right after
			// it may have been updated.
			if (i == 0)
			{
				LicenceActivated = ActivationCodeMatch(ModuleInfo.ModuleInfos[0].SerialNumber.ToUpper(),ActivationCode);
			}
			LWMAbout.ModuleInfoUpdated();
			// Advancing the counter and clearing the pending flag lets the next module-info
			// request go out, whatever index was reported.
			nextModuleInfoToGet++;
			nextModuleInfoReplyPending = false;
			return (true);
		}
		//******************************
		bool CmdSEARCHING(string[] splitStrings)
		{
			// Treated the same as BTD-DISCONNECTED: the setter runs its full disconnect reset.
			BTDConnected = false;
			return (true);
		}
		//******************************
		private void CheckBTDTime(DateTime btdTime)
		{
			// The cast truncates toward zero before Abs. A gap of 9.9 minutes gives 9 (in sync),
			// while -10.5 minutes gives -10 and then 10 (out of sync).
			int timeDiff = Math.Abs((int)(DateTime.Now - btdTime).TotalMinutes);
			// Ten whole minutes in either direction marks the time status as faulty (1). Anything
			// less clears it to 0.
			if (timeDiff >= 10)
			{
				systemStatus.timeStatus = 1;
			}
			else
			{
				systemStatus.timeStatus = 0;
			}
		}
		//******************************
		public bool BTDConnected
		{
			//This is set and reset by the server
			get
			{
				return (_btdConnected);
			}
			set
			{
				// Stored before the branches below, so the AlertActive and WarningActive setters
				// already see the new value and force their flags to false.
				_btdConnected = value;
				if (!value)
				{
					btdConfiguration.operatingMode = 10;
					AlertActive = false;
					WarningActive = false;
					// Marks that module info must be fetched again, and resets the licence retry
					// count for the next connection.
					nextModuleInfoToGetPending = true;
					LicenceGetRetriesLeft = licenceRetriesMax;
				}
				else
				{
					// The pending flag makes RestartGetModuleInfos run once per reconnection, even
					// if true is assigned repeatedly.
					if (nextModuleInfoToGetPending)
					{
						nextModuleInfoToGetPending = false;
						RestartGetModuleInfos();
					}
				}
			}
		}
		//******************************
		public void AddDefaultTranslation(String Tag,String Notes,String Translation)
		{
			// Keys combine the shared languageTagPrefix with the tag, so callers must set the
			// prefix for their group first.
			_languageStrings.AddDefault(languageTagPrefix+Tag, Notes, Translation);
		}
		//******************************
		public void AddDefaultControlTranslation(Control AControl,String Notes)
		{
			// The control's current Text becomes the default, so defaults must be registered
			// before translation replaces that text.
			AddDefaultTranslation(AControl.Name, Notes, AControl.Text);
		}
		//******************************
		public string TranslateMainForm(String Tag)
		{
			// Uses the fixed main-form prefix, not languageTagPrefix, so it works whatever group
			// was set last.
			return _languageStrings.Translate(LTPMainForm+Tag);
		}
		//******************************
		private string TranslateSettingsDB(String Tag)
		{
			return _languageStrings.Translate(LTPSettingsDB+Tag);
		}
		//******************************
		private string TranslateActivityLogTab(String Tag)
		{
			return _languageStrings.Translate(LTPActivityLogTab+Tag);
		}
		//******************************
		private string TranslateRecipientsTab(String Tag)
		{
			return _languageStrings.Translate(LTPRecipientsTab+Tag);
		}
		//******************************
		private string TranslateSettingsTab(String Tag)
		{
			return _languageStrings.Translate(LTPSettingsTab+Tag);
		}
		//******************************
		private string TranslateUsersTab(String Tag)
		{
			return _languageStrings.Translate(LTPUsersTab+Tag);
		}
		//******************************
		private string TranslateSentMessages(String Tag)
		{
			return _languageStrings.Translate(LTPSentMessages+Tag);
		}
		//******************************
		private string GenericTranslate(String tag)
		{
			// Generic keys take no prefix, so menu items share translations by their names alone.
			return _languageStrings.GenericTranslate(tag);
		}
		//******************************
		private void ControlTranslate(Control AControl)
		{
			// Looks the control up by its Name under the current languageTagPrefix.
			AControl.Text = BaseControlTranslate(AControl.Name);
		}
		//******************************
		private string BaseControlTranslate(String Tag)
		{
			return _languageStrings.Translate(languageTagPrefix+Tag);
		}
		//******************************
		public void AddDefaultColumnHeaderTranslation(ColumnHeader AControl,String Notes)
		{
			AddDefaultTranslation(AControl.Name,Notes,AControl.Text);
		}
		//******************************
		private void ColumnHeaderTranslate(ColumnHeader AControl)
		{
			AControl.Text = BaseControlTranslate(AControl.Name);
		}
		//******************************
		private void AddDefaultGenericTranslation(String Tag,String Notes,String Translation)
		{
			_languageStrings.GenericAddDefault(Tag, Notes, Translation);
		}
		//******************************
		private void AddDefaultTranslations()
		{
			// Each group sets languageTagPrefix itself, so the order of these calls does not
			// change the keys built.
			AddNoTabDefaultTranslations();
			AddActivityLogTabDefaultTranslations();
			AddRecipientsTabDefaultTranslations();
			AddSettingsTabDefaultTranslations();
			AddUsersTabDefaultTranslations();
		}
		//******************************
		private void SetLanguageStrings()
		{
			// Should follow AddDefaultTranslations, since the defaults are read from control texts
			// this method overwrites.
			SetNoTabLanguageStrings();
			SetActivityLogTabLanguageStrings();
			SetRecipientsTabLanguageStrings();
			SetSettingsTabLanguageStrings();
			SetUsersTabLanguageStrings();
		}
		//******************************
		private void AddNoTabDefaultTranslations()
		{
			// Every AddDefaultControlTranslation call below depends on this prefix.
			languageTagPrefix = LTPMainForm;
			AddDefaultControlTranslation(this,"Dialog caption");
			AddDefaultControlTranslation(StopAllEMailMessagesCheckBox,"");
			AddDefaultControlTranslation(StopAllSMSMessagesCheckBox,"");
			AddDefaultControlTranslation(StopAllMessagesCheckBox,"");
			// The two button captions are registered under separate tags because the text depends
			// on adminMode, which SetNoTabLanguageStrings checks.
			AddDefaultTranslation("AdminModeButton_ExitAdminMode","","Exit Admin Mode");
			AddDefaultTranslation("AdminModeButton_EnterAdminMode","","Enter Admin Mode");
			AddDefaultControlTranslation(PopupMessageOnFaultCheckBox,"");
			AddDefaultControlTranslation(SMSIndicatorLabel,"");
			AddDefaultControlTranslation(EMailIndicatorLabel,"");
			AddDefaultControlTranslation(ServerIndicatorLabel,"");
			AddDefaultControlTranslation(BTDIndicatorLabel,"");
			AddDefaultControlTranslation(WarningIndicatorLabel,"");
			AddDefaultControlTranslation(AlertIndicatorLabel,"");
			AddDefaultTranslation("TimeControlPeriodLabel_Active","","Time Control Period Active");
			AddDefaultTranslation("TimeControlPeriodLabel_NotActive","","Time Control Period Not Active");
			// The notify icon is not a Control, so its texts use explicit tags that match the
			// lookups in SetNoTabLanguageStrings.
			AddDefaultTranslation("AppNotifyIcon_Text","Icon in system tray when minimised",AppNotifyIcon.Text);
			AddDefaultTranslation("AppNotifyIcon_BalloonTipText","Icon in system tray when minimised",AppNotifyIcon.BalloonTipText);
      AddDefaultTranslation("AppNotifyIcon_BalloonTipTitle","Icon in system tray when minimised",AppNotifyIcon.BalloonTipTitle);
			AddDefaultTranslation("ApplicationStarted","Activity Log","Application Started");
			AddDefaultTranslation("ApplicationClosingDown","Activity Log","Application Closing Down");
			AddDefaultTranslation("UnableToOpenActivityLogFile","Activity Log","Unable to open activity log file");
			AddDefaultTranslation("ClosingLightningWorksMessenger","Messagebox Close down question","Closing Lightning Works Messenger");
			AddDefaultTranslation("NoSMSOrEMailMessagesWillBeSentWhen","Messagebox information line 1","No SMS or EMail messages will be sent when");
			AddDefaultTranslation("TheBTDDetectsLightning","Messagebox information line 2","the BTD detects lightning.");
			AddDefaultTranslation("LicenceNotActivated","Warning, Alert and BTD status labels","Licence not activated");
			AddDefaultTranslation("MaxClientsAlreadyConnectedCloseTheApplication","Server status label","Max clients already connected. Close the application");
			AddDefaultTranslation("NoServerConnection","Connection status label","No server connection");
			AddDefaultTranslation("NoBTDConnection","Connection status label","No BTD connection");
			AddDefaultTranslation("NotConnected","BTD status label","Not connected");
			AddDefaultTranslation("NotSampling","BTD status label","Not sampling");
			AddDefaultTranslation("MainBoardFault","BTD status label","Main board fault");
			AddDefaultTranslation("BaseControlBoxFault","BTD status label","Base control box fault");
			AddDefaultTranslation("WideAreaSounderFault","BTD status label","Wide area sounder fault");
			AddDefaultTranslation("DirectionFinderFault","BTD status label","Direction finder fault");
			AddDefaultTranslation("TimeSynchronisationFault","BTD status label","Time synchronisation fault");
			AddDefaultTranslation("NetworkError","SMS and EMail status labels","Network Error");
			AddDefaultTranslation("PermanentError","SMS and EMail status labels","Permanent Error");
			AddDefaultTranslation("FirstTimeMessengerAdministratorLoginDialogCaption","Diaglog Caption for LWM Login","First Time Messenger Administrator Login");
			AddDefaultTranslation("MessengerAdministratorLoginDialogCaption","Diaglog Caption for LWM Login","Messenger Administrator Login");
		}
		//******************************
		private void SetNoTabLanguageStrings()
		{
			// Must match the prefix used when these defaults were added, or the lookups would
			// build different keys.
			languageTagPrefix = LTPMainForm;
			ControlTranslate(this);
			FileToolStripMenuItem.Text = GenericTranslate(FileToolStripMenuItem.Name);
			FileNetworkToolStripMenuItem.Text = GenericTranslate(FileNetworkToolStripMenuItem.Name);
			FileExitToolStripMenuItem.Text = GenericTranslate(FileExitToolStripMenuItem.Name);
			HelpToolStripMenuItem.Text = GenericTranslate(HelpToolStripMenuItem.Name);
			HelpAboutToolStripMenuItem.Text = GenericTranslate(HelpAboutToolStripMenuItem.Name);
			HelpInstallUpdatedLanguageFileToolStripMenuItem.Text = GenericTranslate(HelpInstallUpdatedLanguageFileToolStripMenuItem.Name);
			ControlTranslate(StopAllEMailMessagesCheckBox);
			ControlTranslate(StopAllSMSMessagesCheckBox);
			ControlTranslate(StopAllMessagesCheckBox);
			// The caption follows the current admin state at translation time, so a later mode
			// change must set the text again.
			if (adminMode)
			{
				AdminModeButton.Text = TranslateMainForm("AdminModeButton_ExitAdminMode");
			}
			else
			{
				AdminModeButton.Text = TranslateMainForm("AdminModeButton_EnterAdminMode");
			}
			ControlTranslate(PopupMessageOnFaultCheckBox);
			ControlTranslate(SMSIndicatorLabel);
			ControlTranslate(EMailIndicatorLabel);
			ControlTranslate(ServerIndicatorLabel);
			ControlTranslate(BTDIndicatorLabel);
			ControlTranslate(WarningIndicatorLabel);
			ControlTranslate(AlertIndicatorLabel);
			AppNotifyIcon.Text = TranslateMainForm("AppNotifyIcon_Text");
			AppNotifyIcon.BalloonTipText = TranslateMainForm("AppNotifyIcon_BalloonTipText");
			AppNotifyIcon.BalloonTipTitle = TranslateMainForm("AppNotifyIcon_BalloonTipTitle");
		}
		//******************************
		private void AddActivityLogTabDefaultTranslations()
		{
			// Switches the prefix for the activity log tab. Controls added from here on get keys
			// under that tab.
			languageTagPrefix = LTPActivityLogTab;
			AddDefaultControlTranslation(ActivityLogTabPage,"Tab caption");
			AddDefaultControlTranslation(ClearActivityLogButton,"");
			AddDefaultControlTranslation(ExportActivityLogToFileButton,"");
			AddDefaultControlTranslation(CloseFloatingActivityLogButton,"");
			AddDefaultControlTranslation(FloatingActivityLogToFrontButton,"");
		}
	}
}
