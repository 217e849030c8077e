using DocOrg;
using DrawLib;
using OfficeOrg;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace PowerPointDocConverterLib
{
    public class PowerPointDocConverter : DocConverter<PowerPointDoc>
    {
        public static string FilterString { get { return ("*.ppt;*.pptx;*.pptm;*.potx"); } }
        public static string FilterDescription { get { return ("PowerPoint files"); } }
        public PowerPointDocConverter() 
        {

        }

        /// <summary>
        /// Parameters: the screen's resolution (dpi), at which each slide is drawn to a picture. A slide
        /// whose picture cannot be written (IOException) is left out: the caller retries on any exception.
        /// </summary>
        public override T1 Convert<T1>(PowerPointDoc doc, params object[] parameters)
        {
            SizeF dpi = (SizeF)parameters[0];
            DrawDoc drawDoc = new DrawDoc(doc.Path);
            var setup = doc.Presentation.PageSetup;
            int width = (int)(setup.SlideWidth * dpi.Width / 72), height = (int)(setup.SlideHeight * dpi.Height / 72);
            for (int i = 1; i <= doc.Presentation.Slides.Count; i++)
            {
                string file = Path.Combine(Path.GetTempPath(), doc.ID + "_" + i + ".png");
                try
                {
                    doc.Presentation.Slides[i].Export(file, "PNG", width, height);
                    drawDoc.Pages.Add(new DrawPage(new DrawObject[] { new DrawImage(LoadImage(file)) }));
                    File.Delete(file);
                }
                catch (IOException) { }
            }
            return drawDoc as T1;
        }
    }
}
