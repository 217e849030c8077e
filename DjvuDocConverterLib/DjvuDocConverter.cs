/*
 * Turns a DjVu file into a DrawDoc by running the ddjvu and djvused tools that sit in the running
 * assembly's folder. Convert first asks djvused for the page count, then renders each page with
 * ddjvu to a temporary TIFF, loads it as a one-image page and deletes the file. A page whose TIFF
 * does not appear is skipped, so the result can have fewer pages than the file.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using DjvuLib;
using DocOrg;
using DrawLib;


namespace DjvuDocConverterLib
{
    public class DjvuDocConverter: DocConverter<DjvuDoc>
    {
        public static bool CreateTifPage(string djvuFileName, string pageName, int djvuPage, int dpi)
        {
            Process p = new Process();                        
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ddjvu.exe"),
                   "-scale=" + dpi + " -format=tiff -page=" + djvuPage + " \"" + djvuFileName + "\" \""+ pageName + "\"");
            info.RedirectStandardError = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardInput = true;
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            p.StartInfo = info;
            p.Start();
            // Waiting before the File.Exists check lets ddjvu finish writing; success means only
            // that the file exists, since the exit code is not read.
            p.WaitForExit();            
            return File.Exists(pageName);
        }

        private static int GetDjvuPagesCount(string djvuFileName)
        {
            Process p = new Process();

            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "djvused.exe"),
                   "\"" + djvuFileName + "\" -e n");
            info.RedirectStandardError = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardInput = true;
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            p.StartInfo = info;
            p.Start();
           
            // Output ending in a newline leaves an empty last element after the split, so the
            // count is taken from the second-to-last one: "12\r\n" becomes "12~", then ["12", ""],
            // giving 12.
            string s = p.StandardOutput.ReadToEnd().Replace(Environment.NewLine, "~");
            string[] strs = s.Split('~');
            // Output is read to the end before waiting, so the child cannot stall on a full pipe.
            p.WaitForExit();
            return int.Parse(strs[strs.Length - 2]);            
        }

        /// <summary>
        /// One page image per DjVu page, rendered by ddjvu at the given dpi.
        /// </summary>
        public override T1 Convert<T1>(DjvuDoc doc, params object[] parameters)
        {
            DrawDoc drawDoc = new DrawDoc(doc.Path);
            // DjVu pages are numbered from 1, and the count is fetched once, before the first
            // pass.
            for (int i = 1, count = GetDjvuPagesCount(doc.Path); i <= count; i++)
            {
                string pageName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".tif");
                // parameters[0] must be a boxed int; it is passed to ddjvu as -scale.
                if (CreateTifPage(doc.Path, pageName, i, (int)parameters[0]))
                {
                    drawDoc.Pages.Add(new DrawPage(new DrawObject[] { new DrawImage(LoadImage(pageName)) }));
                    File.Delete(pageName);
                }
            }
            // Gives null when T1 is not a type that a DrawDoc can be cast to.
            return drawDoc as T1;
        }


        public static string FilterString
        {
            get { return "*.djvu;*.djv"; }
        }

        public static string FilterDescription
        {
            get { return "Djvu files"; }
        }
    }
}
