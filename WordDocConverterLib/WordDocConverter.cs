/*
 * Converts a Word document into a DrawDoc of images. Word saves the document as HTML in a
 * temporary folder, the HtmlCapture renders that HTML as one tall bitmap, and the bitmap is cut
 * into horizontal strips, each added as a DrawPage. The folder is removed afterwards, even if
 * saving or capturing throws.
 */
using System;
using System.Drawing;
using System.IO;
using DocOrg;
using DrawLib;
using OfficeOrg;

namespace WordDocConverterLib
{
    public class WordDocConverter : DocConverter<WordDoc>
    {
        public static string FilterString { get { return "*.doc;*.docx;*.docm;*.dotx;*.dotm;*.dot;*.rtf"; } }
        public static string FilterDescription { get { return "Word files"; } }

        /// <summary>
        /// Parameters: whether Word is shown while it works, and the HtmlCapture that draws the document
        /// saved as HTML. The drawing is cut into as many pages as Word counts.
        /// </summary>
        public override T1 Convert<T1>(WordDoc doc, params object[] parameters)
        {
            doc.Visible = (bool)parameters[0];
            HtmlCapture capture = (HtmlCapture)parameters[1];
            DrawDoc drawDoc = new DrawDoc(doc.Path);
            // At least one page, so the strip height below never divides by zero.
            int pages = Math.Max(1, doc.GetTotalPages());
            string dir = Path.Combine(Path.GetTempPath(), doc.ID);
            Directory.CreateDirectory(dir);
            try
            {
                string html = Path.Combine(dir, doc.Name + ".html");
                doc.Save(html);
                using (Bitmap image = capture.CreateImage(html))
                {
                    // Rounds up: a 2500-pixel image over 3 pages gives 834-pixel strips, with the
                    // last one 832 pixels tall.
                    int height = (image.Height + pages - 1) / pages;
                    for (int top = 0; top < image.Height; top += height)
                        drawDoc.Pages.Add(new DrawPage(new DrawObject[] { new DrawImage(image.Clone(new Rectangle(0, top, image.Width, Math.Min(height, image.Height - top)), image.PixelFormat)) }));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
            // Yields null if T1 is not DrawDoc or one of its base types.
            return drawDoc as T1;
        }
    }
}
