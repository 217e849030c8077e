/*
 * Renders a PostScript document with Ghostscript to numbered PNG files in a new temporary folder,
 * adds each image in page order as a DrawDoc page, then deletes the folder.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using DocOrg;
using GhostscriptSharp;
using GhostscriptSharp.Settings;
using DrawLib;
using PostscriptLib;

namespace PostscriptDocConverterLib
{
    public class PostscriptDocConverter : DocConverter< PostscriptDoc >
    {
        public static string FilterString
        {
            get
            {
                return "*.ps;*.eps";
            }
        }

        public static string FilterDescription
        {
            get
            {
                return "Postscript files";
            }
        }

        /// <summary>
        /// One page image per PostScript page, rendered by Ghostscript at the given horizontal and vertical dpi.
        /// </summary>
        public override T1 Convert<T1>(PostscriptDoc doc, params object[] parameters)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            GhostscriptSettings settings = new GhostscriptSettings();
            settings.Device = GhostscriptDevices.png16m;
            settings.Page.AllPages = true;
            // parameters[0] and parameters[1] must be boxed ints giving horizontal then vertical
            // dpi; any other type throws on the cast.
            settings.Resolution = new Size((int)parameters[0], (int)parameters[1]);
            // %05d names pages 00001.png, 00002.png and so on, so the sort by name below keeps
            // page order up to 99999 pages.
            GhostscriptWrapper.GenerateOutput(doc.Path, Path.Combine(dir, "%05d.png"), settings);
            DrawDoc drawDoc = new DrawDoc(doc.Path);
            foreach (string page in Directory.GetFiles(dir).OrderBy(name => name))
                drawDoc.Pages.Add(new DrawPage(new DrawObject[] { new DrawImage(LoadImage(page)) }));
            Directory.Delete(dir, true);
            // The as cast yields null when DrawDoc cannot be cast to T1.
            return drawDoc as T1;
        }
    }
}
