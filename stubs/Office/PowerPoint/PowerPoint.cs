// Stand-in for the PowerPoint interop assembly (Microsoft.Office.Interop.PowerPoint.dll): only the members
// OfficeOrg's PowerPointDoc and the PowerPoint converter call. PowerPoint's work goes to LibreOffice Impress
// (see ../LibreOffice.cs): an opened file's slides are the pages of its PDF rendering, Slide.Export draws
// one with pdftoppm, SaveAs converts, the slide show runs in `soffice --show`. A new presentation (10 x 7.5
// inches) holds blank slides with pictures and is written as a flat OpenDocument presentation first.
// Cannot: add slides to an opened file, save as RTF or EMF; transitions and the Assistant are only kept.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;
using OfficeStandIn;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSlideLayout { ppLayoutTitle = 1, ppLayoutText = 2, ppLayoutBlank = 12 }

    public enum PpSaveAsFileType
    {
        ppSaveAsPresentation = 1, ppSaveAsRTF = 6, ppSaveAsHTML = 12, ppSaveAsGIF = 16, ppSaveAsJPG = 17, ppSaveAsPNG = 18,
        ppSaveAsBMP = 19, ppSaveAsTIF = 21, ppSaveAsEMF = 23, ppSaveAsOpenXMLPresentation = 24, ppSaveAsPDF = 32,
    }

    public enum PpEntryEffect { ppEffectNone = 0, ppEffectRandom = 513 }

    public class Application
    {
        public Application()
        {
            Presentations = new Presentations();
            Assistant = new Assistant();
        }

        public MsoTriState Visible { get; set; }
        public Presentations Presentations { get; private set; }
        public Assistant Assistant { get; private set; }

        public void Quit()
        {
            foreach (Presentation p in Presentations.ToArray()) p.Close();
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class Presentations : List<Presentation>
    {
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            Presentation p = new Presentation(this) { Source = FileName };
            p.Pdf = LibreOffice.ToPdf(FileName);
            SizeF size = LibreOffice.PageSize(p.Pdf);
            p.PageSetup.SlideWidth = size.Width;
            p.PageSetup.SlideHeight = size.Height;
            for (int i = 0; i < LibreOffice.PageCount(p.Pdf); i++) p.Slides.Add(new Slide(p));
            Add(p);
            return p;
        }

        public Presentation Add(MsoTriState WithWindow)
        {
            Presentation p = new Presentation(this) { IsNew = true };
            Add(p);
            return p;
        }
    }

    public class PageSetup
    {
        public float SlideWidth { get; set; }
        public float SlideHeight { get; set; }
    }

    public class Presentation
    {
        readonly Presentations presentations;
        internal string Source, Pdf;
        internal bool IsNew;

        internal Presentation(Presentations presentations)
        {
            this.presentations = presentations;
            Slides = new Slides(this);
            PageSetup = new PageSetup { SlideWidth = 720, SlideHeight = 540 };
            SlideShowSettings = new SlideShowSettings(this);
        }

        public Slides Slides { get; private set; }
        public PageSetup PageSetup { get; private set; }
        public SlideShowSettings SlideShowSettings { get; private set; }

        /// <summary>The file the slides are in: the opened file, or the new presentation written out.</summary>
        internal string Content()
        {
            if (Source != null) return Source;
            Source = Path.Combine(LibreOffice.TempFolder(), "presentation.fodp");
            LibreOffice.WriteFlat(Source, "presentation", new SizeF(PageSetup.SlideWidth, PageSetup.SlideHeight), 0, Slides.Select(s => s.Shapes.Pictures));
            return Source;
        }

        internal string Rendered()
        {
            return Pdf ?? (Pdf = LibreOffice.ToPdf(Content()));
        }

        /// <summary>Drops what was made from the old content of a new presentation.</summary>
        internal void Changed()
        {
            foreach (string file in new[] { Pdf, IsNew ? Source : null })
                if (file != null) Directory.Delete(Path.GetDirectoryName(file), true);
            Pdf = null;
            if (IsNew) Source = null;
        }

        public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
        {
            switch (FileFormat)
            {
                case PpSaveAsFileType.ppSaveAsOpenXMLPresentation: LibreOffice.Convert(Content(), FileName, "pptx:Impress MS PowerPoint 2007 XML"); break;
                case PpSaveAsFileType.ppSaveAsPresentation: LibreOffice.Convert(Content(), FileName, "ppt:MS PowerPoint 97"); break;
                case PpSaveAsFileType.ppSaveAsPDF: LibreOffice.Convert(Content(), FileName, "pdf:impress_pdf_Export"); break;
                case PpSaveAsFileType.ppSaveAsHTML: LibreOffice.Convert(Content(), FileName, "html:impress_html_Export"); break;
                case PpSaveAsFileType.ppSaveAsRTF:
                case PpSaveAsFileType.ppSaveAsEMF: throw new NotSupportedException("The PowerPoint stand-in cannot save as " + FileFormat + ".");
                default:
                    // A picture format: a folder named like the file, with a picture per slide.
                    string dir = Path.ChangeExtension(FileName, null);
                    Directory.CreateDirectory(dir);
                    for (int i = 1; i <= Slides.Count; i++)
                        LibreOffice.ExportPage(Rendered(), i, Path.Combine(dir, "Slide" + i + Path.GetExtension(FileName)));
                    break;
            }
        }

        public void Close()
        {
            Changed();
            presentations.Remove(this);
        }
    }

    public class Slides : List<Slide>
    {
        readonly Presentation presentation;

        internal Slides(Presentation presentation)
        {
            this.presentation = presentation;
        }

        public new Slide this[int Index]
        {
            get { return base[Index - 1]; }
        }

        public Slide Add(int Index, PpSlideLayout Layout)
        {
            if (!presentation.IsNew) throw new NotSupportedException("The PowerPoint stand-in adds slides to new presentations only.");
            Slide slide = new Slide(presentation);
            Insert(Index - 1, slide);
            presentation.Changed();
            return slide;
        }

        /// <summary>The slides with the given numbers (from 1).</summary>
        public SlideRange Range(object Index)
        {
            return new SlideRange { Slides = ((int[])Index).Select(i => this[i]).ToArray() };
        }
    }

    public class Slide
    {
        readonly Presentation presentation;

        internal Slide(Presentation presentation)
        {
            this.presentation = presentation;
            Shapes = new Shapes(presentation);
        }

        public int SlideIndex { get { return presentation.Slides.IndexOf(this) + 1; } }
        public Shapes Shapes { get; private set; }

        /// <summary>Draws the slide to an image file (format from its extension), ScaleWidth x ScaleHeight pixels.</summary>
        public void Export(string FileName, string FilterName, int ScaleWidth, int ScaleHeight)
        {
            LibreOffice.ExportPage(presentation.Rendered(), SlideIndex, FileName, ScaleWidth, ScaleHeight);
        }
    }

    public class Shape
    {
    }

    public class Shapes
    {
        readonly Presentation presentation;
        internal readonly List<Picture> Pictures = new List<Picture>();

        internal Shapes(Presentation presentation)
        {
            this.presentation = presentation;
        }

        /// <summary>Embeds the picture file at Left, Top, Width x Height points.</summary>
        public Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height)
        {
            Picture picture = Picture.Load(FileName);
            picture.Bounds = new RectangleF(Left, Top, Width, Height);
            Pictures.Add(picture);
            presentation.Changed();
            return new Shape();
        }
    }

    public class SlideRange
    {
        internal Slide[] Slides;

        public SlideRange()
        {
            SlideShowTransition = new SlideShowTransition();
        }

        public SlideShowTransition SlideShowTransition { get; private set; }
    }

    public class SlideShowTransition
    {
        public MsoTriState AdvanceOnTime { get; set; }
        public float AdvanceTime { get; set; }
        public PpEntryEffect EntryEffect { get; set; }
    }

    public class SlideShowSettings
    {
        readonly Presentation presentation;

        internal SlideShowSettings(Presentation presentation)
        {
            this.presentation = presentation;
        }

        public int StartingSlide { get; set; }
        public int EndingSlide { get; set; }

        /// <summary>Shows the presentation full screen in LibreOffice Impress.</summary>
        public void Run()
        {
            Process.Start("soffice", "--norestore --show \"" + presentation.Content() + "\"");
        }
    }
}
