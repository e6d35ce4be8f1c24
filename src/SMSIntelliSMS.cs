/*
 * Sends SMS messages through the IntelliSMS client and keeps its access key, secret key and sender
 * ID in a one-row table of the encrypted SQLite settings database. SendMessage, GetBalanceString
 * and NetworkCheck all require IsSetup to pass, and they all build a fresh client from the two
 * keys. HandleIntelliSMSException turns recognised network failures into a false result and
 * rethrows everything else. The sendStatusList field is written by SendMessage and read by
 * LastMessageStatus. EditDetails shows the details dialog, which edits the properties in place,
 * and then persists them with DBWriteEncrypted; DBReadEncrypted restores them at load.
 */
using System;

namespace LW_Messenger
{
	public class SMSIntelliSMS : SMSBase
	{
		/// <summary>
		/// IsSetup requires AccessKey and SecretKey to be non-empty; SenderID may stay empty and is
		/// still passed as the originator.
		/// </summary>
		public string AccessKey { get; set; } = "";
		public string SecretKey { get; set; } = "";
		public string SenderID { get; set; } = "";
		public string DBTableName { get; } = "SMSIntelliSMS";

		public SMSIntelliSMS(BRATEVEL.BTD.Common.GenericLogFile SwDebugLogFile) : base(SwDebugLogFile)
		{
		}


		public override string ProviderName => "IntelliSMS";



		/// <summary>
		/// Returns true once the provider returns at least one status entry, and false when
		/// HandleIntelliSMSException recognises a network break. It throws when the details are not
		/// set up, when the status list is null or empty, or on any other failure.
		/// </summary>
		public override
		bool SendMessage(string MessageText, Recipient recipient)
		{
			IntelliSoftware.IntelliSMS intelliSMS = new IntelliSoftware.IntelliSMS();

			if(!IsSetup())
			{
				swDebugLogFile.Write("IntelliSMS details have not been fully setup", BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_errors);
				throw new ArgumentException("SMS Provider details have not been fully setup");
			}

			intelliSMS.AccessKey = AccessKey;
			intelliSMS.SecretKey = SecretKey;

			// Removes one leading '+', so "+4412345" is sent as "4412345"; the length check keeps
			// an empty number from being indexed.
			string MobileNumber = recipient.MobilePhoneNumberStripped;
			if(MobileNumber.Length > 0)
			{
				if(MobileNumber[0] == '+')
				{
					MobileNumber = MobileNumber.Substring(1);
				}
			}

			string from = SenderID;

			System.Collections.Specialized.StringCollection to = 
												new System.Collections.Specialized.StringCollection
												{
													MobileNumber
												};

			try
			{
				// Overwrites the previous status list, which LastMessageStatus reports; if this
				// call throws, the field keeps the last successful send's statuses.
				sendStatusList = intelliSMS.SendUnicodeMsg(to, MessageText, from);
			}
			catch(IntelliSoftware.IntelliSMSException Ex)
			{
				return HandleIntelliSMSException(Ex);
			}
			catch(Exception Ex)
			{
				swDebugLogFile.Write("IntelliSMS Generic Exception: ", Ex, BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_errors );
				throw;
			}

			if(sendStatusList == null)
			{
				swDebugLogFile.Write("IntelliSMS status list is null", BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_errors);
				throw new ArgumentException("IntelliSMS status list is null");
			}
			
			// Only one recipient is sent, so only the first entry is logged; its ResultCode is
			// logged but does not change the return value.
			if(sendStatusList.Count <= 0)
			{
				swDebugLogFile.Write("IntelliSMS status list is empty", BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_errors);
				throw new ArgumentException("IntelliSMS status list is null");
			}

			swDebugLogFile.Write("IntelliSMS sent " + sendStatusList[0].MessageId + ", " + sendStatusList[0].ResultCode.ToString() + ", "
									+ sendStatusList[0].To + ", " + sendStatusList[0].ToString(),
									BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_info);



			return true;
		}



		/// <summary>
		/// Checks the inner-exception chain WebException, IOException, SocketException, and returns
		/// false for host not found, host unreachable or connection aborted. When the WebException
		/// has no IOException inside it, it returns false for name-resolution or connect failures
		/// instead. Any other shape, including an IOException whose socket code doesn't match,
		/// reaches the rethrow.
		/// </summary>
		private bool HandleIntelliSMSException(IntelliSoftware.IntelliSMSException Ex)
		{
			swDebugLogFile.Write("IntelliSMS Exception:" + Ex.ResultCode.ToString(), Ex, BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_errors);
			if(Ex.InnerException is System.Net.WebException WebEx)
			{
				if(WebEx.InnerException is System.IO.IOException IOEx)
				{
					if(IOEx.InnerException is System.Net.Sockets.SocketException SockEx)
					{
						if (SockEx.ErrorCode == (int)System.Net.Sockets.SocketError.HostNotFound)
						{
							swDebugLogFile.Write("IntelliSMS SocketException host not found - assuming network break", BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_errors);
							return false;
						}
						if (SockEx.ErrorCode == (int)System.Net.Sockets.SocketError.HostUnreachable)
						{
							swDebugLogFile.Write("IntelliSMS SocketException host unreachable - assuming network break", BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_errors);
							return false;
						}
						if (SockEx.ErrorCode == (int)System.Net.Sockets.SocketError.ConnectionAborted)
						{
							swDebugLogFile.Write("IntelliSMS SocketException Connection Aborted - assuming network break", BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_errors);
							return false;
						}
					}
				}
				else if(WebEx.Status == System.Net.WebExceptionStatus.NameResolutionFailure)
				{
					swDebugLogFile.Write("IntelliSMS WebException host not found - assuming network break", BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_errors);
					return false;
				}
				else if(WebEx.Status == System.Net.WebExceptionStatus.ConnectFailure)
				{
					swDebugLogFile.Write("IntelliSMS WebException connection failure - assuming network break", BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_errors);
					return false;
				}
			}
			throw Ex;
		}



		/// <summary>
		/// Uses the balance query as a round trip to the provider. It gives false on a recognised
		/// network break, true on success, and throws for missing setup or other failures.
		/// </summary>
		public override bool NetworkCheck()
		{
			return GetBalanceString(out _);
		}



		/// <summary>
		/// On success BalanceString is the unit count with a suffix, e.g. 250 gives "250 Units"; it
		/// stays "" when the call returns false.
		/// </summary>
		public override bool GetBalanceString(out string BalanceString)
		{
			int Balance;
			IntelliSoftware.IntelliSMS intelliSMS = new IntelliSoftware.IntelliSMS();

			BalanceString = "";

			if(!IsSetup())
			{
				swDebugLogFile.Write("IntelliSMS details have not been fully setup", BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_errors);
				throw new ArgumentException("SMS Provider details have not been fully setup");
			}

			intelliSMS.AccessKey = AccessKey;
			intelliSMS.SecretKey = SecretKey;

			try
			{
				Balance = intelliSMS.GetBalance();
				BalanceString = Balance.ToString() + " Units";
				swDebugLogFile.Write("IntelliSMS balance: " + BalanceString);
				return true;
			}
			catch(IntelliSoftware.IntelliSMSException Ex)
			{
				return HandleIntelliSMSException(Ex);
			}
			catch(Exception Ex)
			{
				swDebugLogFile.Write("IntelliSMS Generic Exception: ", Ex, BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_errors);
				throw;
			}
		}



		/// <summary>
		/// Shared between SendMessage, which fills it, and LastMessageStatus, which reads only
		/// element 0; it is null until the first successful send.
		/// </summary>
		private IntelliSoftware.SendStatusCollection sendStatusList;

		/// <summary>
		/// Returns three lines (message ID, recipient number and result code), or a fixed text when
		/// not set up or nothing has been sent yet; the setup check comes first.
		/// </summary>
		public override string LastMessageStatus()
		{
			if(!IsSetup())
			{
				return "IntelliSMS details have not been fully setup";
			}

			if(sendStatusList == null)
			{
				return "No previous message";
			}
			if(sendStatusList.Count < 1)
			{
				return "No previous message";
			}

			return sendStatusList[0].MessageId + Environment.NewLine + sendStatusList[0].To + Environment.NewLine + sendStatusList[0].ResultCode.ToString();
		}



		/// <summary>
		/// Only an exactly empty string fails here; the details dialog trims its input before
		/// storing it.
		/// </summary>
		public override
		bool IsSetup()
		{
			if(AccessKey == "")
			{
				return false;
			}
			if(SecretKey == "")
			{
				return false;
			}

			return true;
		}



		/// <summary>
		/// The UserName and Password columns hold the encrypted AccessKey and SecretKey.
		/// </summary>
		public override
		bool DBCreateEncrypted(System.Data.SQLite.SQLiteCommand sQCmd)
		{
			sQCmd.CommandText = "CREATE TABLE IF NOT EXISTS \r\n" +
												"[SMSIntelliSMS] (\r\n" +
												"    [UserName] VARCHAR(20),\r\n" +
												"    [Password] VARCHAR(20),\r\n" +
												"    [SenderID] VARCHAR(20)\r\n" +
												");";

			sQCmd.ExecuteNonQuery();
			return true;
		}



		/// <summary>
		/// Opens its own connection and creates the table if missing. It keeps a single row by
		/// updating when any row exists and inserting otherwise, with all three values encrypted.
		/// Exceptions are logged and turned into false.
		/// </summary>
		public override
		bool DBWriteEncrypted()
		{
			Encryption encryption = new Encryption(LWMessenger.encryptionKey, true);
			System.Data.SQLite.SQLiteConnection sQConn = LWMessenger.SetupEncryptedDatabase();
			System.Data.SQLite.SQLiteCommand sQCmd = sQConn.CreateCommand();
			try
			{
				sQConn.Open();

				if(!LWMessenger.DBEncryptedTableExists(sQCmd, "SMSIntelliSMS"))
				{
					DBCreateEncrypted(sQCmd);
				}

				sQCmd.CommandText = "SELECT COUNT(*) FROM [SMSIntelliSMS];";
				// SQLite's COUNT(*) comes back boxed as long, hence the cast; the UPDATE has no
				// WHERE, so it rewrites every existing row.
				if ((long)sQCmd.ExecuteScalar() != 0)
				{
					sQCmd.CommandText = "UPDATE [SMSIntelliSMS] SET [UserName]  = @UserName, " +
																			"[Password] = @Password, " +
																			"[SenderID] = @SenderID;";
				}
				else
				{
					sQCmd.CommandText = "INSERT INTO [SMSIntelliSMS] ([UserName], [Password], [SenderID]) " +
																 "VALUES             (@UserName, @Password, @SenderID);";
				}


				// Parameters are added after the statement is chosen, because the UPDATE and the
				// INSERT both use the same three names.
				sQCmd.Parameters.Add("@UserName", System.Data.DbType.String).Value = encryption.EncryptString(AccessKey);
				sQCmd.Parameters.Add("@Password", System.Data.DbType.String).Value = encryption.EncryptString(SecretKey);
				sQCmd.Parameters.Add("@SenderID", System.Data.DbType.String).Value = encryption.EncryptString(SenderID);


				sQCmd.ExecuteNonQuery();

				sQConn.Close();
				return true;
			}
			catch(System.Data.SQLite.SQLiteException SQEx)
			{
				swDebugLogFile.Write("IntelliSMS SQlite Exception " + SQEx.ErrorCode.ToString(), SQEx, BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_fatal_errors);
				return false;
			}
			catch(Exception Ex)
			{
				swDebugLogFile.Write("IntelliSMS Generic Exception", Ex, BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_fatal_errors);
				return false;
			}
			finally
			{
				// Runs on every path, including the false returns, so the command and the
				// connection are released.
				sQCmd.Dispose();
				sQConn.Close();
				GC.Collect();
			}
		}



		/// <summary>
		/// Uses the caller's command. It returns true with the properties unchanged when the table
		/// is missing or empty. It returns false on a second row or an empty key, by which time the
		/// properties already hold the first row's values.
		/// </summary>
		public override
		bool DBReadEncrypted(System.Data.SQLite.SQLiteCommand SQCmd)
		{
			System.Data.SQLite.SQLiteDataReader reader;

			Encryption encryption = new Encryption(LWMessenger.encryptionKey, false);

			if(LWMessenger.DBEncryptedTableExists(SQCmd, "SMSIntelliSMS"))
			{
				SQCmd.CommandText = "SELECT * FROM [SMSIntelliSMS];";
				reader = SQCmd.ExecuteReader();
				try
				{
					if(reader.Read())
					{
						// The string casts throw if a column holds NULL, and that exception is not
						// caught here.
						AccessKey = encryption.DecryptString((string)reader["UserName"]);
						SecretKey = encryption.DecryptString((string)reader["Password"]);
						SenderID  = encryption.DecryptString((string)reader["SenderID"]);


						if(reader.Read())
						{
							swDebugLogFile.Write("Settings Encrypted Database has extra SMSIntelliSMS rows during Read encrypted settings file", BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_fatal_errors);
							return false;
						}

						if(AccessKey == "")
						{
							swDebugLogFile.Write("SMSIntelliSMS Access Key not set during Read encrypted settings file", BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_fatal_errors);
							return false;
						}
						if(SecretKey == "")
						{
							swDebugLogFile.Write("SMSIntelliSMS Secret Key not set during Read encrypted settings file", BRATEVEL.BTD.Common.GenericLogFile.DebugFlagMask.all_fatal_errors);
							return false;
						}
					}
				}
				finally
				{
					// Closes the reader on every path, including the early false returns, so the
					// caller's command can be used again.
					reader.Close();
				}
			}
			return true;
		}



		/// <summary>
		/// The dialog changes this object's properties only on OK; Cancel returns before any write.
		/// If the write fails, the new values remain in memory even though they were not saved.
		/// </summary>
		public override void
		EditDetails(BRATEVEL.BTD.Common.LanguageStrings languageStrings, LWMessenger mainForm)
		{
			using SMSIntelliSMSDetails SMSIntelliSMSDetailsForm = new SMSIntelliSMSDetails(languageStrings, this, mainForm);

			if(SMSIntelliSMSDetailsForm.ShowDialog(mainForm) == System.Windows.Forms.DialogResult.Cancel)
				return;

			if(!DBWriteEncrypted())
			{
				mainForm.MessageBoxDBWriteError();
				return;
			}
		}
	}
}
