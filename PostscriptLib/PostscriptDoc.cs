/*
 * Wraps a PostScript or EPS file as a DocOrg Document, adding copying, a check by file extension
 * and the filter pattern and description for choosing such files.
 */
using System;
using System.Collections.Generic;
using DocOrg;

namespace PostscriptLib {
    public class PostscriptDoc : Document {
        public PostscriptDoc(String path) : base(path) {}
        public PostscriptDoc(PostscriptDoc doc) : base(doc) {}
        public override Document Clone() { return new PostscriptDoc(this); }
        /// <summary>
        /// The document is reported as never empty, whatever the file holds.
        /// </summary>
        public override bool IsEmpty { get { return false; } }

        public static bool IsSupportedFormat(String path) {
            // The extension is lower-cased before the lookup, so a path ending in ".EPS" also
            // matches.
            var extensions = new List<String>(new String[] { ".ps", ".eps" });
            return extensions.Contains(System.IO.Path.GetExtension(path).ToLower());
        }
        public static String FilterString { get { return "*.ps;*.eps"; } }
        public static String FilterDescription { get { return "Postscript files"; } }

    }
}
