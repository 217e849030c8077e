/*
 * Represents a DjVu file path as a DocOrg Document that can copy itself through Clone, and offers
 * static helpers to recognise DjVu extensions and supply a matching wildcard filter and its label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DocOrg;

namespace DjvuLib {
    public class DjvuDoc : Document {
        public DjvuDoc(String path) : base(path) {}
        public DjvuDoc(DjvuDoc doc) : base(doc) {}
        public override Document Clone() { return new DjvuDoc(this); }
        public override bool IsEmpty { get { return false; } }

        public static bool IsSupportedFormat(String path) {
            var extensions = new List<String>(new String[] { ".djvu", ".djv" });
            // Lowercasing first makes the check case-insensitive, so "Book.DJVU" matches.
            return extensions.Contains(System.IO.Path.GetExtension(path).ToLower());
        }
        public static String FilterString { get { return "*.djvu;*.djv"; } }
        public static String FilterDescription { get { return "Djvu files"; } }

    }
}
