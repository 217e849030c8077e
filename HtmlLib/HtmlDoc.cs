/*
 * Represents HTML-family documents opened from a path or URI, and gives static helpers to test a
 * path's extension and to build an open-file filter for the same set of extensions.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace HtmlLib
{
	public sealed class HtmlDoc : DocOrg.Document
	{
		public HtmlDoc (string path) : base(path) { }
		public HtmlDoc (Uri uri) : base(uri) { }
		public HtmlDoc (HtmlDoc doc) : base(doc) { }

		public override Boolean IsEmpty { get { return false; } }

		public override DocOrg.Document Clone () {
			return new HtmlDoc ( this );
		}

		public static Boolean IsSupportedFormat (string path) {
			var extensions = new List<string> { ".htm", ".html", ".shtml", ".xml", ".xhtml", ".xht", ".asp", ".aspx", ".url" };
			// The extension is lowercased before lookup, so "Page.HTML" matches ".html".
			return extensions.Contains ( System.IO.Path.GetExtension ( path ).ToLower ( ) );
		}

		public static string FilterString { 
			// Keep these patterns in step with the extension list in IsSupportedFormat.
			get { return "*.htm;*.html;*.shtml;*.xml;*.xhtml;*.xht;*.asp;*.aspx;*.url"; }
		}

		public static string FilterDescription {
			get { return "Html files"; }
		}

	}
}
