using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LW_Messenger
{
    /// <summary>
    /// AES-128 in CBC mode (the .NET default) with PKCS7 padding. The encrypted output is laid out
    /// as IV (16 bytes) followed by the cipher text.
    /// </summary>
    class Encryption
    {
        private const int PWSaltLen = 16;
        public const int EncryptionKeyLen = 16; //AES128
        public const int EncryptionBlockLen = 16; //Block length, has to be of block length (16bytes for AES-128) for input to cyptostream
        public const int EncryptionIVLen = 16; // this has to be of the block length (16bytes for AES-128)
        readonly byte[] encryptionKey;
        readonly byte[] IV = new byte[EncryptionIVLen];       
        
        //Constructor
        public Encryption(byte[] EncryptionKey, bool CreateIV)
        {
            encryptionKey = EncryptionKey;
            if (CreateIV) GenerateIV();
        }

        public void GenerateIV()
        {
            using RNGCryptoServiceProvider randomGenerator = new RNGCryptoServiceProvider();
            randomGenerator.GetBytes(IV);
        }

        //Functions which work with byte arrays
        public byte[] EncryptBytes(byte[] PlainText)
        {
            // A new random IV is made for every call, so the same plain text never gives the same
            // output twice. This call also overwrites the IV field shared by the instance.
            GenerateIV();

            using Aes aes = Aes.Create();
            aes.Padding = PaddingMode.PKCS7;
            aes.KeySize = 128;
            aes.BlockSize = 128;

            //Encrypt
            MemoryStream csEncrypted = new MemoryStream();
            CryptoStream cs = new CryptoStream(csEncrypted, aes.CreateEncryptor(encryptionKey, IV), CryptoStreamMode.Write);
            cs.Write(PlainText, 0, PlainText.Length);
            // FlushFinalBlock writes the last padded block. Without it the output would be one
            // block short. A 5-byte input gives 16 bytes of cipher text and 32 bytes in all; a
            // 16-byte input gives 32 and 48.
            cs.FlushFinalBlock(); 
            byte[] EncryptedData = csEncrypted.ToArray();

            //IV and cipher text to be joined and returned in the encrypted text, IV isn't secret so can be unencrypted
            byte[] concatIVEncryptedBytes = new byte[IV.Length + EncryptedData.Length];
            Array.Copy(IV, 0, concatIVEncryptedBytes, 0, IV.Length);
            Array.Copy(EncryptedData, 0, concatIVEncryptedBytes, IV.Length, EncryptedData.Length);

            //Clean up
            cs.Close();
            csEncrypted.Close();

            return concatIVEncryptedBytes;
        }

        public byte[] DecryptBytes(byte[] encryptedBytesAndIV)
        {
            // At least one cipher block must follow the IV. PKCS7 always adds 1 to 16 bytes of
            // padding, so even an empty plain text encrypts to 16 bytes.
            if (encryptedBytesAndIV.Length < 2 * EncryptionIVLen)
            {
                throw new CryptographicException("Cypher text too small");
            }

            if ((encryptedBytesAndIV.Length - EncryptionIVLen) % EncryptionBlockLen != 0)
            {
                throw new CryptographicException("Cypher text not a multiple of block size");
            }

            //setup memory arrays
            byte[] justEncryptedBytes = new byte[encryptedBytesAndIV.Length - EncryptionIVLen];
            byte[] decryptIV = new byte[EncryptionIVLen];

            //Copy IV and cipher text from passed data array
            Array.Copy(encryptedBytesAndIV, 0, decryptIV, 0, EncryptionIVLen);
            Array.Copy(encryptedBytesAndIV, EncryptionIVLen, justEncryptedBytes, 0, justEncryptedBytes.Length);

            using Aes aes = Aes.Create();
            aes.Padding = PaddingMode.PKCS7;
            aes.KeySize = 128;
            aes.BlockSize = 128;

            MemoryStream csDecryptBytes = new MemoryStream(justEncryptedBytes);
            using CryptoStream cs = new CryptoStream(csDecryptBytes, aes.CreateDecryptor(encryptionKey, decryptIV), CryptoStreamMode.Read);

            // The decrypted data is never longer than the cipher text, so this buffer is large
            // enough.
            byte[] buffer = new byte[justEncryptedBytes.Length];
            // With PKCS7 set, the CryptoStream strips the padding itself, and byteCount is the
            // length of the plain text. A read may return less than is left, so it is repeated
            // until the stream ends. A wrong key or corrupted data normally throws a
            // CryptographicException from the read or the close.
            int byteCount = 0, read;
            while ((read = cs.Read(buffer, byteCount, buffer.Length - byteCount)) > 0)
            {
                byteCount += read;
            }

            cs.Close();
            csDecryptBytes.Close();

            byte[] justDecryptedBytes; // |Data|Padd The actual data is the variable part, so use padding byte info to trim data

            // This branch runs only with PaddingMode.None, which is never set here, so the trim
            // below uses byteCount from the read.
            if (aes.Padding == PaddingMode.None)
            {
                byte LastPaddingByte = buffer[buffer.Length - 1];
                if (LastPaddingByte < 1 || LastPaddingByte > EncryptionBlockLen)
                {
                    throw new CryptographicException("Padding is invalid and cannot be removed.");
                }

                for (int i = 1; i < LastPaddingByte; i++)
                {
                    if ((buffer[buffer.Length - 1 - i]) != LastPaddingByte)
                    {
                        throw new CryptographicException("Padding is invalid and cannot be removed.");
                    }
                }
                byteCount = buffer.Length - LastPaddingByte;
            }
            //remove padding bytes
            justDecryptedBytes = new byte[byteCount];
            Array.Copy(buffer, 0, justDecryptedBytes, 0, byteCount);
            return justDecryptedBytes;
        }

        //Focused for string manipulation
        public string EncryptString(string PlainTextString)
        {
            byte[] plainData = Encoding.UTF8.GetBytes(PlainTextString);
            
            return Convert.ToBase64String(EncryptBytes(plainData));
        }

        public string DecryptString(string base64EncryptedBytes)
        {
            // The decoded bytes are the IV followed by the cipher text, as produced by
            // EncryptString. Input that is not valid Base64 throws a FormatException.
            byte[] encryptedBytesAndIV = Convert.FromBase64String(base64EncryptedBytes);

            byte[] decryptedBytes = DecryptBytes(encryptedBytesAndIV);

            return Encoding.UTF8.GetString(decryptedBytes);
        }

        //Functions for Password decryption
        public static byte[] EncryptEncryptionKey(byte[] encryptKey, string Password)
        {
            //pbkdf2 used to get a key derived from a password. The resulting key is used as the key encrypt our aes keys
            Rfc2898DeriveBytes saltedKeyGenerator = new Rfc2898DeriveBytes(Password, PWSaltLen, 1000); //salt of pwsaltlen is generated with rng by constructor
            Encryption saltedEncrypt = new Encryption(saltedKeyGenerator.GetBytes(EncryptionKeyLen), true); //Encrypt encryption key with encryption of account pw, with new iv
            byte[] keyBytesEncrypted = saltedEncrypt.EncryptBytes(encryptKey); //Keybytes encrypted with our PW key
            
            byte[] concatSaltedEncryptedKey = new byte[PWSaltLen + keyBytesEncrypted.Length];   //Salt and encrypted data to be joined and returned in the encrypted text, salt isn't secret so can be unencrypted
            Array.Copy(saltedKeyGenerator.Salt, 0, concatSaltedEncryptedKey, 0, PWSaltLen);
            Array.Copy(keyBytesEncrypted, 0, concatSaltedEncryptedKey, PWSaltLen, keyBytesEncrypted.Length);

            return concatSaltedEncryptedKey;
        }

        public static byte[] DecryptEncryptionKey(byte[] saltEncryptedKeyAndIV, string Password)
        {
            //split out PWsalt and encryptedkey and IV
            byte[] PWSalt = new byte[PWSaltLen];
            // Input shorter than 16 bytes gives a negative array size and throws. A wrong password
            // usually shows up as a CryptographicException from DecryptBytes.
            byte[] justEncryptedKey = new byte[saltEncryptedKeyAndIV.Length - PWSaltLen];

            //Copy salt and encrypted key from passed data array (salt isn't secret so can be unencrypted)
            Array.Copy(saltEncryptedKeyAndIV, 0, PWSalt, 0, PWSaltLen);
            Array.Copy(saltEncryptedKeyAndIV, PWSaltLen, justEncryptedKey, 0, justEncryptedKey.Length);

            //pbkdf2 used to retrieve the key derived from a password that was supplied This will decrypt our aes key
            Rfc2898DeriveBytes saltedKeyGenerator = new Rfc2898DeriveBytes(Password, PWSalt, 1000);
            Encryption saltedEncrypt = new Encryption(saltedKeyGenerator.GetBytes(EncryptionKeyLen), false);
            byte[] encryptionKey = saltedEncrypt.DecryptBytes(justEncryptedKey);
            return encryptionKey;
        }

        public static byte[] CreateEncryptionKey()
        {
            // 16 random bytes, the AES-128 key length expected by the constructor.
            byte[] encryptionKey = new byte[EncryptionKeyLen];
            using RNGCryptoServiceProvider randomGenerator = new RNGCryptoServiceProvider();
            randomGenerator.GetBytes(encryptionKey);
            return encryptionKey;
        }

    }
}
