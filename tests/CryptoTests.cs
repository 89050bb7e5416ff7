/*
 * Checks that the crypto helper turns text and files into something else and back again. The
 * assembly attribute above the namespace turns off parallel runs for every test class in the
 * assembly, so tests that share the library folder, standard error and the store settings run one
 * at a time.
 */
using System.IO;
using System.Text;
using Weldelix.Crypto;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Weldelix.Tests
{
    public class CryptoTests
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        [Fact]
        public void TextIsEncryptedAndDecrypted()
        {
            var encrypted = CryptoHelper.Encrypt("<catalog>ü</catalog>");
            Assert.NotEqual("<catalog>ü</catalog>", encrypted);
            Assert.Equal("<catalog>ü</catalog>", CryptoHelper.Decrypt(encrypted));
            // Null gives null and an empty string gives an empty string, without throwing.
            Assert.Null(CryptoHelper.Encrypt(null));
            Assert.Equal("", CryptoHelper.Decrypt(""));

            var file = Path.Combine(_folder, "catalog.xml");
            File.WriteAllText(file, "<catalog />");
            // The file is rewritten in place, and its new contents decrypt to the original text.
            CryptoHelper.EncryptTextFile(file);
            Assert.Equal("<catalog />", CryptoHelper.Decrypt(File.ReadAllText(file)));
        }

        [Fact]
        public void FilesAreEncryptedBehindTheSignatureAndDecrypted()
        {
            var bytes = new byte[10000];
            // The byte cast wraps i × 7 modulo 256, giving a varied pattern over the 10000 bytes.
            for (var i = 0; i < bytes.Length; i++) bytes[i] = (byte)(i * 7);
            string source = Path.Combine(_folder, "a.bin"), encrypted = Path.Combine(_folder, "b.bin"), decrypted = Path.Combine(_folder, "c.bin");
            File.WriteAllBytes(source, bytes);

            CryptoHelper.EncryptFile(source, encrypted);
            CryptoHelper.DecryptFile(encrypted, decrypted);

            // The encrypted file begins with a four-byte ASCII signature.
            Assert.Equal("gB|8", Encoding.ASCII.GetString(File.ReadAllBytes(encrypted), 0, 4));
            Assert.Equal(bytes, File.ReadAllBytes(decrypted));
            // A file without the signature comes out of DecryptFile unchanged.
            CryptoHelper.DecryptFile(source, decrypted);
            Assert.Equal(bytes, File.ReadAllBytes(decrypted));
            Assert.Throws<FileNotFoundException>(() => CryptoHelper.DecryptFile(Path.Combine(_folder, "none"), decrypted));
        }
    }
}
