/*
 * Represents saved web archives opened from a path, with static helpers that recognize them by
 * extension and describe them for an open-file filter.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace HtmlLib
{
	public sealed class WebArchiveDoc : DocOrg.Document
	{
		public WebArchiveDoc (string path) : base(path) { }
		public WebArchiveDoc (WebArchiveDoc doc) : base(doc) { }

		public static Boolean IsSupportedFormat (string path) {
			var extensions = new List<string> { ".mht", ".mhtml" };
			// The lookup ignores case, so both ".MHT" and ".mht" are accepted.
			return extensions.Contains ( System.IO.Path.GetExtension ( path ).ToLower ( ) );
		}

		public override DocOrg.Document Clone () {
			// Copies through the copy constructor, so the clone keeps the concrete type.
			return new WebArchiveDoc (this);
		}

		public override Boolean IsEmpty { 
			get { return false; }
		}

		public static string FilterString {
			get { return "*.mht;*.mhtml"; }
		}

		public static string FilterDescription {
			get { return "Web archive files"; }
		}
	}
}
