using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace Reader.Models
{
    /// <summary>
    /// The open book: an EPUB zip whose soundtrack regions are in META-INF/regions.xml.
    /// </summary>
    public class WeldelixLoader
    {
        public const string ContainerEntry = "META-INF/container.xml";
        public const string RegionsEntry = "META-INF/regions.xml";

        private ZipArchive _book;
        private string _opfFilename;

        public string BookFileName { get; private set; }

        public void Load(string path)
        {
            if (_book != null)
                _book.Dispose();
            // Read whole, so that the library's file stays free to be replaced or deleted.
            _book = new ZipArchive(new MemoryStream(File.ReadAllBytes(path)));
            BookFileName = Path.GetFileName(path);
            _opfFilename = (string)XDocument.Parse(Container).Descendants().First(e => e.Name.LocalName == "rootfile").Attribute("full-path");
        }

        public string Container
        {
            get { return Read(ContainerEntry); }
        }

        public string OPS(string opfFilename)
        {
            return Read(opfFilename);
        }

        /// <summary>
        /// An entry named by an href of the OPF, which is relative to the OPF's folder.
        /// </summary>
        public string Get(string href)
        {
            return Read(Resolve(href));
        }

        /// <summary>
        /// The cover image's entry: the manifest item that the OPF's cover meta names, or the one
        /// with the cover-image property.
        /// </summary>
        public string Cover
        {
            get
            {
                var opf = XDocument.Parse(OPS(_opfFilename));
                var meta = opf.Descendants().FirstOrDefault(e => e.Name.LocalName == "meta" && (string)e.Attribute("name") == "cover");
                var coverId = meta == null ? null : (string)meta.Attribute("content");
                var item = opf.Descendants().FirstOrDefault(e => e.Name.LocalName == "item" &&
                    ((string)e.Attribute("id") == coverId || ((string)e.Attribute("properties") ?? "").Split(' ').Contains("cover-image")));
                return item == null ? null : Resolve((string)item.Attribute("href"));
            }
        }

        /// <summary>
        /// Extracts an entry into the temporary folder of this book and gives its path.
        /// </summary>
        public string ExtractToTemp(string entry)
        {
            var path = Path.Combine(Path.GetTempPath(), "Weldelix", Path.GetFileNameWithoutExtension(BookFileName), entry);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            _book.GetEntry(entry).ExtractToFile(path, true);
            return path;
        }

        /// <summary>
        /// The book's soundtrack regions, or null when it has none.
        /// </summary>
        public XDocument Regions()
        {
            var entry = _book == null ? null : _book.GetEntry(RegionsEntry);
            if (entry == null)
                return null;
            using (var stream = entry.Open())
                return XDocument.Load(stream);
        }

        private string Resolve(string href)
        {
            var folder = Path.GetDirectoryName(_opfFilename);
            return string.IsNullOrEmpty(folder) ? href : folder.Replace('\\', '/') + "/" + href;
        }

        private string Read(string entryName)
        {
            var entry = _book.GetEntry(entryName);
            if (entry == null)
                throw new FileNotFoundException("The book has no " + entryName, entryName);
            using (var reader = new StreamReader(entry.Open()))
                return reader.ReadToEnd();
        }
    }
}
