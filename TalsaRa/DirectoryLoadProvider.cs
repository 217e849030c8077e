/*
 * Collects documents from a set of directories. For each directory it builds a semicolon-separated
 * filter from DrawDoc's filter plus the FilterString property of every Document plugin type. It
 * then lists matching files with FileToolkit and passes them to a FileLoadProvider with the same
 * HtmlCapture, appending all results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DocOrg;
using DrawLib;
using ToolkitLib;
using ConfigOrg;

namespace TalsaRa
{
    internal class DirectoryLoadProvider : LoadProvider
    {
        public string[] Directories { get; set; }

        public DirectoryLoadProvider(string[] dirNames, HtmlCapture capture)
            : base(capture)
        {
            Directories = dirNames;
        }

        public override Document[] Load()
        {
            List<Document> docs = new List<Document>();
            foreach (var item in Directories)
            {
                List<string> filters = new List<string>();
                Controller controller = Controller.GetController();
                // Plugin types without a FilterString property add nothing to the filter.
                foreach (Plugin plugin in controller.Plugins[typeof(Document).ToString()])
                    foreach (string type in plugin.GetTypes(false))
                    {
                        // PdfSharpDoc - это суррогат PdfDoc, не обходимый для подгрузки Pdf'ов из Acrobat
                        // также подгрузка PdfSharp мешает подгрузке объектов через Acrobat
                        if (type != "PdfSharpDoc" && type != "InfoPathDoc" && plugin.HasProperty(type, "FilterString"))
                            filters.Add((string)plugin.InvokeProperty(type, "FilterString", null, null));
                    }
                string filterString = String.Empty;

                filterString += DrawDoc.FilterString + ";";
                foreach (string filter in filters)
                    filterString += filter + ";";
                // The string always starts with DrawDoc's filter and a ';', so dropping the last
                // character never goes out of range. For example, "A;B;" becomes "A;B".
                filterString = filterString.Remove(filterString.Length - 1, 1);

                var files = FileToolkit.GetFiles(item, filterString);
                docs.AddRange(new FileLoadProvider(files, HtmlCapture).Load());
            }

            return docs.ToArray();
        }
    }
}
