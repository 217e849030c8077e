// Stand-in for the InfoPath interop assembly (Microsoft.Office.Interop.InfoPath.dll): only the members
// OfficeOrg's InfoPathDoc calls. A form template (.xsn) is a cabinet file: XDocuments.Open unpacks it with
// 7z (p7zip-full) and finds in its manifest.xsf the default view's XSLT and the new form's XML; View.Export
// transforms the one by the other into HTML and hands that to LibreOffice (see ../LibreOffice.cs) for PDF.
// Cannot: run the form's scripts or InfoPath's own XSLT functions; other export formats than PDF.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using OfficeStandIn;

namespace Microsoft.Office.Interop.InfoPath
{
    public class Application
    {
        public Application()
        {
            XDocuments = new XDocuments();
        }

        public XDocuments XDocuments { get; private set; }

        public void Quit(bool bForce)
        {
            while (XDocuments.Count > 0) XDocuments.Close(0);
        }
    }

    public class XDocuments
    {
        readonly List<XDocument> documents = new List<XDocument>();

        public int Count { get { return documents.Count; } }

        /// <summary>Opens the form template at varLocation (dwBehavior is not used).</summary>
        public XDocument Open(object varLocation, int dwBehavior)
        {
            string dir = LibreOffice.TempFolder();
            LibreOffice.Run("7z", "x", "-y", "-o" + dir, (string)varLocation);
            XmlDocument manifest = new XmlDocument();
            manifest.Load(Path.Combine(dir, "manifest.xsf"));
            Func<string, string> file = xpath => Path.Combine(dir, manifest.SelectSingleNode(xpath).Value);
            XDocument doc = new XDocument(dir, file("//*[local-name()='mainpane']/@transform"), file("//*[local-name()='initialXmlDocument']/@href"));
            documents.Add(doc);
            return doc;
        }

        /// <summary>Closes the document at varIndex (from 0).</summary>
        public void Close(object varIndex)
        {
            XDocument doc = documents[(int)varIndex];
            Directory.Delete(doc.Folder, true);
            documents.Remove(doc);
        }
    }

    public class XDocument
    {
        internal readonly string Folder;

        internal XDocument(string folder, string transform, string data)
        {
            Folder = folder;
            View = new View(transform, data);
        }

        public View View { get; private set; }
    }

    public class View
    {
        readonly string transform, data;

        internal View(string transform, string data)
        {
            this.transform = transform;
            this.data = data;
        }

        /// <summary>Writes the view to bstrURL; bstrFormat "PDF" only.</summary>
        public void Export(string bstrURL, string bstrFormat)
        {
            if (!string.Equals(bstrFormat, "PDF", StringComparison.OrdinalIgnoreCase)) throw new NotSupportedException("The InfoPath stand-in exports PDF only.");
            XslCompiledTransform xslt = new XslCompiledTransform();
            xslt.Load(transform);
            string html = Path.Combine(Path.GetDirectoryName(transform), "view.html");
            xslt.Transform(data, html);
            LibreOffice.Convert(html, bstrURL, "pdf", "HTML (StarWriter)");
        }
    }
}
