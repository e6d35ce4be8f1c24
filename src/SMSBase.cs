/*
 * Abstract base for SMS providers. Each subclass supplies message sending, network and balance
 * checks, last status, a setup test, encrypted database storage and an edit dialog.
 */
using System;
using System.Windows.Forms;
using System.Data.SQLite;
using BRATEVEL.BTD.Common;

namespace LW_Messenger
{
    public abstract class SMSBase
    {
        /// <summary>
        /// Set once by the constructor and shared with subclasses for debug logging.
        /// </summary>
        protected GenericLogFile swDebugLogFile;
        public abstract String ProviderName { get; }

        public SMSBase(GenericLogFile SwDebugLogFile)
        {
            this.swDebugLogFile = SwDebugLogFile;
        }

        public abstract bool SendMessage(String MessageText, Recipient recipient);
        public abstract bool NetworkCheck();
        public abstract bool GetBalanceString(out String BalanceString);
        public abstract String LastMessageStatus();
        public abstract bool IsSetup();
        public abstract bool DBCreateEncrypted(SQLiteCommand sQCmd);
        public abstract bool DBWriteEncrypted();
        public abstract bool DBReadEncrypted(SQLiteCommand SQCmd);
        public abstract void EditDetails(LanguageStrings languageStrings, LWMessenger mainForm);
    }
}
