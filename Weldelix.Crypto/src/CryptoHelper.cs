/*
 * Encrypts and decrypts strings and streams with DES, using the same eight ASCII bytes as both key
 * and IV. The string methods turn text into Base64 ciphertext and back, and EncryptTextFile
 * rewrites a text file in place in that form. The binary path puts a four-byte signature before
 * the ciphertext. DecryptStreamToStream uses it to tell encrypted input from plain input: without
 * it, the bytes already consumed go to the destination and the rest is copied through unchanged.
 * EncryptFile and DecryptFile open the two files and pass both streams to these methods.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Weldelix.Crypto
{
    public static class CryptoHelper
    {
        #region Constants

        /// <summary>
        /// Serves as both key and IV for every encryptor and decryptor here; DES takes 8-byte keys
        /// and IVs, which this eight-character string yields.
        /// </summary>
        private static readonly byte[] Bytes = ASCIIEncoding.ASCII.GetBytes("CHANGEME");
        /// <summary>
        /// Marker written unencrypted before binary ciphertext and compared byte by byte on read.
        /// </summary>
        private const byte Sig1 = (byte)'g', Sig2 = (byte)'B', Sig3 = (byte)'|', Sig4 = (byte)'8';
        
        #endregion

        #region Base64

        public static string Encrypt(string originalString)
        {
            // Null and empty are returned unchanged, and Decrypt does the same, so the round trip
            // holds for them.
            if (String.IsNullOrEmpty(originalString)) return originalString;
            var DES = new DESCryptoServiceProvider();
            var ms = new MemoryStream();
            var cryptStream = new CryptoStream(ms, DES.CreateEncryptor(Bytes, Bytes), CryptoStreamMode.Write);
            var writer = new StreamWriter(cryptStream);

            writer.Write(originalString);
            // The writer must be flushed before FlushFinalBlock, or characters still in its buffer
            // would miss the padded final block.
            writer.Flush();
            cryptStream.FlushFinalBlock();
            writer.Flush();

            // GetBuffer returns the whole backing array, which may be longer than the data, so
            // only ms.Length bytes are encoded.
            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
        }

        public static string Decrypt(string cryptedString)
        {
            if (String.IsNullOrEmpty(cryptedString)) return cryptedString;
            var DES = new DESCryptoServiceProvider();
            // Bad Base64 throws here; a wrong key or damaged ciphertext fails later, inside
            // ReadToEnd.
            var ms = new MemoryStream(Convert.FromBase64String(cryptedString));
            var cryptStreamDecrypt = new CryptoStream(ms, DES.CreateDecryptor(Bytes, Bytes), CryptoStreamMode.Read);
            var reader = new StreamReader(cryptStreamDecrypt);

            return reader.ReadToEnd();
        }

        public static void EncryptTextFile(String filename)
        {
            // A missing file is skipped without error, and running this twice on a file encrypts
            // it twice.
            if (!File.Exists(filename)) return;
            File.WriteAllText(filename, Encrypt(File.ReadAllText(filename)));
        }
        
        #endregion

        #region Binary
        public static void WriteEncryptionSignature(Stream stream)
        {
            stream.WriteByte(Sig1);
            stream.WriteByte(Sig2);
            stream.WriteByte(Sig3);
            stream.WriteByte(Sig4);
        }

        // cascades readpos 4 bytes if matches encryption signature, otoh writes bytes to dest stream for not matching binary data (to be parsed as uncrypted json)
        public static bool HasEncryptionSignature(Stream stream, Stream dest)
        {
            // Only a null source throws; a short stream makes ReadByte return -1, which never
            // matches a signature byte.
            if (stream == null) throw new EndOfStreamException("Can not detect encryption signature");

            int sig1 = stream.ReadByte();
            int sig2 = stream.ReadByte();
            int sig3 = stream.ReadByte();
            int sig4 = stream.ReadByte();

            var matchesSignature = 
                (sig1 == Sig1 && sig2 == Sig2 && sig3 == Sig3 && sig4 == Sig4);

            if (!matchesSignature)
            {
                // A value of -1 marks end of stream and is dropped, so a two-byte source sends
                // only those two bytes to dest.
                if (sig1 >= 0) dest.WriteByte((byte)sig1);
                if (sig2 >= 0) dest.WriteByte((byte)sig2);
                if (sig3 >= 0) dest.WriteByte((byte)sig3);
                if (sig4 >= 0) dest.WriteByte((byte)sig4);
            }

            return matchesSignature;
        }

        public static void EncryptStreamToStream(Stream src, Stream dest)
        {
            // The signature is written before the cipher stream wraps dest, so it stays readable
            // in clear for HasEncryptionSignature.
            WriteEncryptionSignature(dest);
            var des = new DESCryptoServiceProvider();
            var cryptStream = new CryptoStream(dest, des.CreateEncryptor(Bytes, Bytes), CryptoStreamMode.Write);
            var bytes = new byte[4096];
            var read = src.Read(bytes, 0, bytes.Length);
            
            while (read > 0)
            {
                cryptStream.Write(bytes, 0, read);
                read = src.Read(bytes, 0, bytes.Length);
            }

            cryptStream.FlushFinalBlock();
            // Closing the CryptoStream also closes dest.
            cryptStream.Close();
        }

        public static void DecryptStreamToStream(Stream src, Stream dest)
        {
            // Four bytes are already consumed; on a mismatch they were written to dest, so copying
            // the rest reproduces the input exactly.
            if (!(HasEncryptionSignature(src, dest)))
            {
                StreamExtensions.CopyTo(src, dest);
            }
            else
            {
                var des = new DESCryptoServiceProvider();
                var cryptStreamDecrypt = new CryptoStream(src, des.CreateDecryptor(Bytes, Bytes), CryptoStreamMode.Read);
                var bytes = new byte[4096];
                var read = cryptStreamDecrypt.Read(bytes, 0, bytes.Length);

                while (read > 0)
                {
                    dest.Write(bytes, 0, read);
                    read = cryptStreamDecrypt.Read(bytes, 0, bytes.Length);
                }
                // Closing this also closes src.
                cryptStreamDecrypt.Close();
                dest.Flush();
            }
        }

        public static void EncryptFile(String srcPath, String destPath)
        {
            if (!File.Exists(srcPath)) throw new FileNotFoundException("File not found: " + srcPath);

            using (var src = new FileStream(srcPath, FileMode.Open, FileAccess.Read))
            {
                // FileMode.Create overwrites an existing destPath.
                using (var dest = new FileStream(destPath, FileMode.Create, FileAccess.Write))
                {
                    EncryptStreamToStream(src, dest);
                    dest.Close();
                    src.Close();
                }
            }
        }

        public static void DecryptFile(String srcPath, String destPath)
        {
            if (!File.Exists(srcPath)) throw new FileNotFoundException("File not found: " + srcPath);

            using (var src = new FileStream(srcPath, FileMode.Open, FileAccess.Read))
            {
                using (var dest = new FileStream(destPath, FileMode.Create, FileAccess.Write))
                {
                    DecryptStreamToStream(src, dest);
                    dest.Close();
                    src.Close();
                }
            }
        }

        #endregion
    }
}
