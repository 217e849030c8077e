// Stand-in for SevenZipSharp (SevenZip.dll), the .NET wrapper of the 7-Zip library. It holds only the
// members ArchiveLib calls (SevenZipExtractor, SevenZipCompressor) and hands the work to the 7z program
// (Debian package p7zip-full); a failed run throws SevenZipException with 7z's message.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace SevenZip {
    public class SevenZipException : Exception {
        public SevenZipException(string message) : base(message) { }
    }

    internal static class SevenZipTool {
        /// <summary>Runs 7z with the given arguments; returns its output, or throws when check is set and 7z fails.</summary>
        internal static string Run(bool check, params string[] args) {
            var info = new ProcessStartInfo("7z", string.Join(" ", args.Select(a => "\"" + a.Replace("\"", "\\\"") + "\"")));
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardInput = info.RedirectStandardOutput = info.RedirectStandardError = true;
            using (var p = Process.Start(info)) {
                p.StandardInput.Close();
                var error = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) {
                    if (check) throw new SevenZipException(error.Result.Trim());
                    return null;
                }
                return output;
            }
        }
    }

    public sealed class SevenZipExtractor : IDisposable {
        private readonly string archive;
        private readonly string password;

        public SevenZipExtractor(string archiveFullName) : this(archiveFullName, null) { }

        public SevenZipExtractor(string archiveFullName, string password) {
            this.archive = archiveFullName;
            this.password = password;
        }

        private string[] Args(string command, params string[] args) {
            return new[] { command, "-sccUTF-8", "-p" + (this.password ?? "") }.Concat(args).Concat(new[] { "--", this.archive }).ToArray();
        }

        /// <summary>Names of the entries, as stored in the archive.</summary>
        public ReadOnlyCollection<string> ArchiveFileNames {
            get {
                var lines = SevenZipTool.Run(true, this.Args("l", "-slt")).Split('\n').Select(l => l.TrimEnd('\r'));
                return lines.SkipWhile(l => !l.StartsWith("----------")).Where(l => l.StartsWith("Path = "))
                    .Select(l => l.Substring(7)).ToList().AsReadOnly();
            }
        }

        /// <summary>Tests the archive; true if every entry reads back intact.</summary>
        public bool Check() {
            return SevenZipTool.Run(false, this.Args("t")) != null;
        }

        public void ExtractArchive(string directory) {
            SevenZipTool.Run(true, this.Args("x", "-y", "-o" + directory));
        }

        public void Dispose() { }
    }

    public class SevenZipCompressor {
        /// <summary>Adds the files to the archive (created if missing), the format chosen by its extension.</summary>
        public void CompressFiles(string archiveName, params string[] fileFullNames) {
            SevenZipTool.Run(true, new[] { "a", "-y", "--", archiveName }.Concat(fileFullNames).ToArray());
        }
    }
}
