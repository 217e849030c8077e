/*
 * Treats an archive file on disk as a document and uses the SevenZip library to list, extract and
 * create archives. Whether a file is supported depends only on its extension. Listing and
 * extraction each open a new extractor on the document's path, pass the password only when one is
 * given, and dispose the extractor before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DocOrg;
using SevenZip;

namespace ArchiveLib
{
    public class ArchiveDoc : Document
    {
        /// <summary>
        /// Returns false whatever the archive contains.
        /// </summary>
        public override bool IsEmpty { get { return false; } }
        public override Document Clone() { return new ArchiveDoc(this); }
        public ArchiveDoc(string path) : base(path) { }
        public ArchiveDoc(ArchiveDoc doc) : base(doc) { }
        public static bool IsSupportedFormat(string path)
        {
            List<string> extensions = new List<string> {
                ".rar", ".zip", ".7z", ".cab", ".xz", ".tar", ".gz", ".bz2",
                ".tgz", ".sfx", ".iso", ".arj", ".lzh", ".rpm", ".deb", ".nsis", ".chm"
            };

            // Lowercasing makes "A.ZIP" match, and "a.tar.gz" matches through its last extension,
            // ".gz".
            return extensions.Contains(System.IO.Path.GetExtension(path).ToLower());
        }
        /// <summary>
        /// Holds the same extensions as IsSupportedFormat in file-dialog pattern form, so keep the
        /// two lists in step.
        /// </summary>
        public static string FilterString { get { return "*.rar;*.zip;*.7z;*.cab;*.xz;*.tar;*.gz;*.bz2;*.tgz;*.sfx;*.iso;*.arj;*.lzh;*.rpm;*.deb;*.nsis;*.chm"; } }
        public static string FilterDescription { get { return "Archive files"; } }
        public string[] GetFiles(string password)
        {
            // A null or empty password selects the constructor that takes no password.
            using (SevenZipExtractor sevenZipExtractor = string.IsNullOrEmpty(password) ? new SevenZipExtractor(Path) : new SevenZipExtractor(Path, password))
            {
                return sevenZipExtractor.ArchiveFileNames.ToArray();
            }
        }

        public static void Compress(string archivePath, string[] fileNames)
        {
            SevenZipCompressor sevenZipCompressor = new SevenZipCompressor();
            // Creates the archive at archivePath from the given files, with no compressor settings
            // changed.
            sevenZipCompressor.CompressFiles(archivePath, fileNames);
        }
        public void Decompress(string extractPath, string password)
        {
            using (SevenZipExtractor sevenZipExtractor = string.IsNullOrEmpty(password) ? new SevenZipExtractor(Path) : new SevenZipExtractor(Path, password))
            {
                // Extracts only when the integrity check passes; if it fails, the method returns
                // without extracting.
                if (sevenZipExtractor.Check())
                {
                    sevenZipExtractor.ExtractArchive(extractPath);
                }
            }
        }
    }
}
