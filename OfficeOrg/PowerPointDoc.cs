/*
 * Drives PowerPoint through COM interop to open or create a presentation, add picture slides, save
 * it in many formats and run a timed slide show. A document built from scratch or from a path
 * starts its own application object, while a clone shares its source's application. The static
 * list holds one entry per document using an application, and Dispose quits and releases the
 * application only when its last entry is removed. Load has to run before IsEmpty, AddPicture,
 * Save or SlideShow, since they all use the Presentation that Load opens or creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;

using Microsoft.Office.Interop.PowerPoint;

namespace OfficeOrg
{
    public sealed class PowerPointDoc : DocOrg.Document
    {
        /// <summary>
        /// The application of every live document, a shared one once per document using it.
        /// </summary>
        static readonly List<Microsoft.Office.Interop.PowerPoint.Application> applInstaces = new List<Microsoft.Office.Interop.PowerPoint.Application>();

        public PowerPointDoc()
        {
            this.Application = new Microsoft.Office.Interop.PowerPoint.ApplicationClass();
            applInstaces.Add(this.Application);
        }

        public PowerPointDoc(PowerPointDoc doc)
            : base(doc)
        {
            // Only the application is shared; the clone's Presentation stays null until Load is
            // called on the clone itself.
            this.Application = doc.Application;
            applInstaces.Add(this.Application);
        }

        public PowerPointDoc(string path)
            : base(path)
        {
            this.Application = new Microsoft.Office.Interop.PowerPoint.ApplicationClass();
            applInstaces.Add(this.Application);
        }

        public Microsoft.Office.Interop.PowerPoint.Application Application { get; private set; }

        public Presentation Presentation { get; private set; }

        public bool Visible
        {
            get
            {
                // Only msoTrue reads as visible; any other tri-state value reads as false.
                return this.Application.Visible == Microsoft.Office.Core.MsoTriState.msoTrue;
            }

            set
            {
                this.Application.Visible = value ? Microsoft.Office.Core.MsoTriState.msoTrue : Microsoft.Office.Core.MsoTriState.msoFalse;
            }
        }

        public override bool Load()
        {
            if (File.Exists(this.Path))
            {
                // The three msoFalse arguments open the file for editing, keep its own name as
                // title and show no document window.
                this.Presentation = this.Application.Presentations.Open(this.Path,
                    Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);
            }
            else
            {
                // With no file at Path, a new empty presentation without a window is created,
                // which Save later writes to a chosen path.
                this.Presentation = this.Application.Presentations.Add(Microsoft.Office.Core.MsoTriState.msoFalse);
            }

            return base.Load();
        }

        public override void Dispose()
        {
            // A document never loaded has no Presentation to close, so Close is skipped.
            if (this.IsLoaded)
            {
                if (this.Presentation != null)
                {
                    this.Presentation.Close();
                }
            }

            // The last document using the application quits and releases it.
            if (applInstaces.Remove(this.Application) && !applInstaces.Contains(this.Application))
            {
                // Quit runs only for the last document using this application, so closing a clone
                // never ends its source's session.
                this.Application.Quit();

                if (System.Runtime.InteropServices.Marshal.IsComObject(this.Application)) System.Runtime.InteropServices.Marshal.ReleaseComObject(this.Application);
            }

            // Every Dispose pauses one second, whether or not the application was quit.
            Thread.Sleep(1000);
            base.Dispose();
        }

        public override bool IsEmpty
        {
            // Reads the loaded Presentation, so calling this before Load throws.
            get { return this.Presentation.Slides.Count == 0; }
        }

        public override DocOrg.Document Clone()
        {
            return new PowerPointDoc(this);
        }

        public void AddPicture(System.Drawing.Image image, bool toEnd, System.Drawing.RectangleF rect)
        {
            // Every call reuses the same temp file name, overwriting the previous one.
            string tempFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "temp.bmp");
            image.Save(tempFile);
            // toEnd picks index Count + 1 to append (with 3 slides the new one becomes slide 4);
            // otherwise index 1 puts it before all existing slides.
            var slide = this.Presentation.Slides.Add(toEnd ? this.Presentation.Slides.Count + 1 : 1, PpSlideLayout.ppLayoutBlank);
            // LinkToFile msoFalse with SaveWithDocument msoTrue embeds the picture, which is why
            // the temp file can be deleted right after; rect is passed unchanged as left, top,
            // width and height.
            slide.Shapes.AddPicture(tempFile, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue,
                rect.X, rect.Y, rect.Width, rect.Height);

            System.IO.File.Delete(tempFile);
        }

        public static bool IsSupportedFormat(string path)
        {
            List<string> ext = new List<string>(new string[] { ".ppt", ".pptx", ".pptm", ".potx" });
            return ext.Contains(System.IO.Path.GetExtension(path).ToLower());
        }

        public override void Save(string path)
        {
            // Extensions not listed below keep this Open XML presentation type, so ".pptm",
            // ".potx" or an unknown extension are written in that format.
            PpSaveAsFileType type = PpSaveAsFileType.ppSaveAsOpenXMLPresentation;
            switch (System.IO.Path.GetExtension(path).ToLower())
            {
                case ".ppt":
                    type = PpSaveAsFileType.ppSaveAsPresentation;
                    break;

                case ".pptx":
                    type = PpSaveAsFileType.ppSaveAsOpenXMLPresentation;
                    break;

                case ".bmp":
                    type = PpSaveAsFileType.ppSaveAsBMP;
                    break;

                case ".jpg":
                case ".jpeg":
                    type = PpSaveAsFileType.ppSaveAsJPG;
                    break;

                case ".gif":
                    type = PpSaveAsFileType.ppSaveAsGIF;
                    break;

                case ".png":
                    type = PpSaveAsFileType.ppSaveAsPNG;
                    break;

                case ".tif":
                case ".tiff":
                    type = PpSaveAsFileType.ppSaveAsTIF;
                    break;

                case ".pdf":
                    type = PpSaveAsFileType.ppSaveAsPDF;
                    break;

                case ".emf":
                    type = PpSaveAsFileType.ppSaveAsEMF;
                    break;

                case ".rtf":
                    type = PpSaveAsFileType.ppSaveAsRTF;
                    break;

                case ".htm":
                case ".html":
                    type = PpSaveAsFileType.ppSaveAsHTML;
                    break;
            }

            // The msoTrue argument embeds TrueType fonts in the saved file.
            this.Presentation.SaveAs(path, type, Microsoft.Office.Core.MsoTriState.msoTrue);

            base.Save(path);
        }

        public static string FilterString
        {
            get { return "*.ppt;*.pptx;*.pptm;*.potx"; }
        }

        public static string FilterDescription
        {
            get { return "PowerPoint files"; }
        }

        public static bool IsInstalled
        {
            get { return OfficeInfo.IsInstalled(OfficeComponent.PowerPoint); }
        }

        public void SlideShow(int timeInterval)
        {
            Visible = true;

            // Builds the 1-based slide numbers PowerPoint expects, e.g. 3 slides give {1, 2, 3},
            // so the transition below applies to every slide.
            int[] slideIndexes = new int[this.Presentation.Slides.Count];
            for (int i = 0; i < this.Presentation.Slides.Count;i++ )
            {
                slideIndexes[i] = i + 1;
            }

            var slideRange = this.Presentation.Slides.Range(slideIndexes);

            var slideShowTransition = slideRange.SlideShowTransition;
            slideShowTransition.AdvanceOnTime = Microsoft.Office.Core.MsoTriState.msoTrue;
            // timeInterval goes straight to AdvanceTime, which PowerPoint counts in seconds, and
            // each slide advances after that delay with a random entry effect.
            slideShowTransition.AdvanceTime = timeInterval;
            slideShowTransition.EntryEffect = PpEntryEffect.ppEffectRandom;

            bool showAnimation = this.Application.Assistant.On;
            this.Application.Assistant.On = false;
            var slideShowSettings = this.Presentation.SlideShowSettings;
            // Starting at 1 and ending at Count makes the show cover every slide in order.
            slideShowSettings.StartingSlide = 1;
            slideShowSettings.EndingSlide = this.Presentation.Slides.Count;

            slideShowSettings.Run();

        }
    }
}
