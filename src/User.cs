/*
 * Holds one user's name, password hash and encrypted key, loads them from a SQLite row and can
 * make an independent copy.
 */
using System;
using System.Data.SQLite;

namespace LW_Messenger
{
    public class User
    {

        public string UserName { get; set; } = "";

        public byte[] PasswordHash { get; set; } = null!;

        public byte[] EncryptedEncryptionKey { get; set; } = null!;

        /// <summary>
        /// Copies the data into new arrays, so changes to the copy's bytes do not reach this user.
        /// </summary>
        public User Copy()
        {
            User copy = new User()
            {
                UserName = UserName,
                PasswordHash = new byte[PasswordHash.Length],
                EncryptedEncryptionKey = new byte[EncryptedEncryptionKey.Length]
            };
            Array.Copy(PasswordHash, copy.PasswordHash, PasswordHash.Length);
            Array.Copy(EncryptedEncryptionKey, copy.EncryptedEncryptionKey, EncryptedEncryptionKey.Length);
            return copy;
        }

        /// <summary>
        /// Fills the fields from the current row and stores the EncryptedKey column position in
        /// LWMessenger.UserEncryptedKeyOrdinal. A negative ordinal or a null value gives a fresh
        /// 48-byte array. It returns false for an empty name or a hash whose length is not 36, with
        /// the fields already set.
        /// </summary>
        public bool DBReadPlainTextUsers(SQLiteDataReader reader)
        {
            long RecordId = (long)reader["ID"];
            UserName = (string)reader["UserName"];
            PasswordHash = (byte[])reader["PasswordHash"];
            LWMessenger.UserEncryptedKeyOrdinal = reader.GetOrdinal("EncryptedKey");
            if (LWMessenger.UserEncryptedKeyOrdinal >= 0)
            {
                if (reader["EncryptedKey"] == DBNull.Value)
                {
                    EncryptedEncryptionKey = new byte[48];
                }
                else
                {
                    EncryptedEncryptionKey = (byte[])reader["EncryptedKey"];
                }
            }
            else
            {
                EncryptedEncryptionKey = new byte[48];
            }
            if (UserName == "") return false;
            if (PasswordHash.Length != 36) return false;
            return true;
        }
    }
}
