/*
 * Keeps purchase receipts in a static in-memory list backed by a single encrypted JSON file in the
 * data folder. Open replaces the list with the file's contents. Add rewrites the whole file after
 * each change. The lookups search only the in-memory list, so callers run Open before looking
 * anything up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Weldelix.Crypto;
using Newtonsoft.Json;
using Reader.Helpers;

namespace Reader.Models
{
    /// <remarks>Receipts could potentially be stored in the catalog</remarks>
    static class ReceiptStore
    {
        static List<Receipt> _receipts;
        /// <summary>
        /// The getter creates an empty list on demand, so it never returns null, even after a null
        /// assignment such as deserializing a file that holds JSON null.
        /// </summary>
        static List<Receipt> Receipts
        {
            get { return _receipts ?? (_receipts = new List<Receipt>()); }
            set { _receipts = value; }
        }

        public static void Open()
        {
            // Clearing first means a missing, undecryptable or malformed file leaves the list
            // empty.
            Receipts.Clear();

            var receiptPath = Path.Combine(FileSystem.WeldelixDataFolder, FileSystem.ReceiptFile);

            if (!File.Exists(receiptPath))
                return;

            try
            {
                var text = CryptoHelper.Decrypt(File.ReadAllText(receiptPath));

                // If decryption or parsing throws, the exception is swallowed and the list stays
                // empty from the Clear above.
                Receipts = JsonConvert.DeserializeObject<List<Receipt>>(text);
            }
            catch (Exception)
            {
            }
        }

        public static bool Add(int id, string filename)
        {
            var key = "";
            var receipt = ByID(id);
            // Removing any existing receipt with the same id keeps ids unique; Delete only changes
            // memory, and the file is rewritten below.
            if (receipt != null) Delete(receipt);

            Receipts.Add(new Receipt
            {
                ID = id,
                Filename = filename,
                Key = key,
                Date = DateTime.UtcNow
            });

            var receiptPath = Path.Combine(FileSystem.WeldelixDataFolder, FileSystem.ReceiptFile);

            // The whole list is serialized, encrypted and written over the previous file.
            File.WriteAllText(receiptPath, CryptoHelper.Encrypt(JsonConvert.SerializeObject(Receipts)));

            return true;
        }

        public static bool Delete(Receipt receipt)
        {
            return Receipts.Remove(receipt);
        }

        public static Receipt ByID(int id)
        {
            return Receipts.FirstOrDefault(r => r.ID == id);
        }

        public static Receipt ByPath(string filename)
        {
            // The comparison is ordinal and case-sensitive.
            return Receipts.FirstOrDefault(r => string.CompareOrdinal(r.Filename, filename) == 0);
        }

    }
}
