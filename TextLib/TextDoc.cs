/*
 * Holds a file's contents as an editable StringBuilder on top of the Document base. Load reads the
 * whole file when it exists, or starts empty otherwise, then returns whatever the base Load
 * reports. Clone copies the text into a new builder, so edits to the copy leave the source
 * untouched.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using DocOrg;

namespace TextLib
{
    public sealed class TextDoc : Document
    {
        // Properties

        public StringBuilder Text { get; set; }

        // Methods

        public TextDoc(string path) : base(path) { }

        public TextDoc(TextDoc doc)
            : base(doc)
        {
            // Text is null until a Load call sets it, so the source document must have been loaded
            // first.
            Text = new StringBuilder(doc.Text.ToString());
        }

        public override bool Load()
        {
            // A missing file is not a failure here; it yields an empty document.
            if (File.Exists(Path))
                using (StreamReader reader = new StreamReader(Path, Encoding.Default))
                    Text = new StringBuilder(reader.ReadToEnd());
            else
                Text = new StringBuilder();
            return base.Load();
        }

        /// <summary>
        /// Works like Load() but reads with a caller-chosen encoding instead of the platform
        /// default.
        /// </summary>
        public bool Load(Encoding encoding)
        {
            if (File.Exists(Path))
                using (StreamReader reader = new StreamReader(Path, encoding))
                    Text = new StringBuilder(reader.ReadToEnd());
            else
                Text = new StringBuilder();
            return base.Load();
        }

        public override Document Clone()
        {
            return new TextDoc(this);
        }

        public override bool IsEmpty
        {
            get
            {
                // Also needs Load to have run first, since Text starts as null.
                return Text.Length == 0;
            }
        }

        // Statics

        public static bool IsSupportedFormat(string path)
        {
            var extensions = new List<string>(new[] { ".txt", ".cs", ".jsp", ".xml", ".c", ".cpp", ".h", ".vb", ".cfg", ".manifest", ".ion", ".diz", ".bas", ".pas", ".asm", ".f", ".for", ".p", ".pl", ".lyx", ".ltx", ".me", ".mim", ".m", ".ini", ".java", ".log", ".js", ".bat", ".config", ".dat", ".inf", ".latex", ".nfo", ".reg", ".fb2" });
            // The extension is lowercased first, so "notes.TXT" matches ".txt". A path with no
            // extension gives "", which never matches.
            return extensions.Contains(System.IO.Path.GetExtension(path).ToLower());
        }

        public static string FilterString
        {
            get
            {
                // These are the same extensions as in IsSupportedFormat, written as dialog
                // patterns.
                return "*.txt;*.log;*.ini;*.java;*.cs;*.js;*.jsp;*.xml;*.bat;*.c;*.cpp;*.h;*.config;*.vb;*.dat;*.inf;*.cfg;*.manifest;*.ion;*.diz;*.bas;*.pas;*.lyx;*.asm;*.f;*.for;*.latex;*.ltx;*.me;*.mim;*.nfo;*.p;*.pl;*.reg;*.m;*.fb2";
            }
        }

        public static string FilterDescription
        {
            get
            {
                return "Text files";
            }
        }
    }
}
