/*
 * Checks the DrawLib model of documents, pages and shapes: the svbd round trip, hit testing and
 * selection, page rotation in the view, shape transforms, rendering to bitmaps, PNG and GIF
 * export, cloning, raw pixel images and printing. Most tests build on SamplePage, whose shapes sit
 * at known coordinates, and assert pixel colours or coordinates worked out from those positions.
 * DrawDoc.Save picks its output from the path's extension, as the .svbd, .png and .gif saves show.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using DrawLib;
using Xunit;

namespace Tests
{
    public class DrawLibTests
    {
        /// <summary>
        /// Builds a 100x80 white page whose object order other tests rely on. Index 0 is a filled
        /// red rectangle spanning x 10–40 and y 10–30 with a pen 2 wide, and index 1 is the open
        /// polyline (50,50)–(90,50)–(90,70). These are followed by an ellipse and a pie turned by
        /// 15 degrees.
        /// </summary>
        static DrawPage SamplePage()
        {
            DrawPage page = new DrawPage(new Size(100, 80), Color.White);
            DrawRectangle rectangle = new DrawRectangle(new RectangleF(10, 10, 30, 20)) { Filled = true, Pen = new Pen(Color.Red, 2) };
            page.Objects.Add(rectangle);
            DrawLines lines = new DrawLines();
            lines.Add(new PointF(50, 50));
            lines.Add(new PointF(90, 50));
            lines.Add(new PointF(90, 70));
            page.Objects.Add(lines);
            page.Objects.Add(new DrawEllipse(new RectangleF(60, 5, 30, 30)));
            DrawPie pie = new DrawPie(0, 90);
            pie.Bounds = new RectangleF(5, 40, 40, 30);
            pie.Rotate(15);
            page.Objects.Add(pie);
            return page;
        }

        static string TempPath(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "drawlib-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        [Fact]
        public void SvbdRoundTripKeepsPagesShapesAndView()
        {
            DrawDoc doc = new DrawDoc();
            doc.Pages.Add(SamplePage());
            doc.Pages.Add(new DrawPage(new Size(50, 40), Color.Blue));
            doc.Pages[1].Objects.Add(new DrawString("text", new Font(FontFamily.GenericSansSerif, 10), 10, new RectangleF(0, 0, 40, 20), null));
            doc.Pages[1].Objects.Add(new DrawImage(new Bitmap(4, 4)));
            doc.ActivePageIndex = 0;
            doc.ViewScale = 2;
            string path = TempPath("doc.svbd");
            doc.Save(path);

            DrawDoc loaded = new DrawDoc(path);
            loaded.Load();
            Assert.Equal(2, loaded.Pages.Count);
            Assert.Equal(0, loaded.ActivePageIndex);
            Assert.Equal(2, loaded.ViewScale);
            Assert.Equal(Color.Blue.ToArgb(), loaded.Pages[1].BackColor.ToArgb());
            DrawPage page = doc.Pages[0], copy = loaded.Pages[0];
            Assert.Equal(page.Size, copy.Size);
            Assert.Equal(page.Objects.Select(o => o.GetType()), copy.Objects.Select(o => o.GetType()));
            for (int i = 0; i < page.Objects.Count; i++)
            {
                // The loaded object is fetched with the source object's ID, so the ID must survive
                // the round trip and lead to the matching shape.
                DrawObject a = page.Objects[i], b = copy.Objects[a.ID];
                Assert.Equal(a.HandlePoints, b.HandlePoints);
                Assert.Equal(a.Rotation, b.Rotation);
                Assert.Equal(a.Filled, b.Filled);
                Assert.Equal(a.Pen.Color.ToArgb(), b.Pen.Color.ToArgb());
                Assert.Equal(a.Pen.Width, b.Pen.Width);
            }
            // (20,15) lies inside the filled red rectangle, so both pages must render the same
            // colour there.
            Assert.Equal(page.ToImage().GetPixel(20, 15), copy.ToImage().GetPixel(20, 15));
            Assert.Equal("text", ((DrawString)loaded.Pages[1].Objects[0]).String);

            // A file that holds other types than a board's is refused, not built.
            using (FileStream fs = File.Create(path))
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(fs, new Version(1, 0));
            // The saved board at path has just been overwritten with a serialized Version, and
            // Load must throw SerializationException.
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => new DrawDoc(path).Load());
        }

        [Fact]
        public void HitTestingFindsTopmostShapeAndSelectionSetsTheFlag()
        {
            DrawPage page = SamplePage();
            // outline is added last, so it is topmost; it is unfilled, spans 0–30 on both axes and
            // overlaps the rectangle's left part.
            DrawObject rectangle = page.Objects[0], lines = page.Objects[1];
            DrawRectangle outline = new DrawRectangle(new RectangleF(0, 0, 30, 30));
            page.Objects.Add(outline);

            // (35,25) is inside the filled rectangle but 5 to the right of outline's edge at x 30,
            // beyond the tolerance of 2.
            Assert.Same(rectangle, page.GetObject(new PointF(35, 25), 2));
            // (30,20) lies on outline's right edge and inside the rectangle too; the topmost shape
            // wins.
            Assert.Same(outline, page.GetObject(new PointF(30, 20), 2));
            Assert.Null(page.GetObject(new PointF(5, 75), 2));
            // (70,53) is 3 below the segment (50,50)–(90,50), within the tolerance of 5.
            Assert.Same(lines, page.GetObject(new PointF(70, 53), 5));
            Assert.Equal(new[] { outline, rectangle }, page.GetObjects(new PointF(30, 15), 2));
            // Only shapes lying wholly inside the area count: outline overlaps it but starts at 0,
            // left of and above the area's edge at 5.
            Assert.Equal(new[] { rectangle }, page.GetObjects(new RectangleF(5, 5, 40, 40)));

            int updates = 0;
            page.Updated += (sender, e) => updates++;
            page.SelectedObjects.Add(lines);
            Assert.True(lines.Selected);
            Assert.Equal(1, updates);
            // Removing a selected object also deselects it and drops it from SelectedObjects, with
            // only one Updated raised for both.
            page.Objects.Remove(lines);
            Assert.False(lines.Selected);
            Assert.Empty(page.SelectedObjects);
            Assert.Equal(2, updates);
            // Clearing an already empty selection still raises Updated.
            page.SelectedObjects.Clear();
            Assert.Equal(3, updates);
            page.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Assert.Equal(4, updates);
        }

        [Fact]
        public void TurnedPageLiesInTheScrollAreaAndToolsMapItsCorners()
        {
            DrawPage page = new DrawPage(new Size(400, 300), Color.White) { Location = new PointF(10, 20), ViewScale = 1.5f };
            // At each rotation, the turned page's view box must still start at Location (10,20).
            // Its far corner, corners[2], must map back through TalsaRa.DrawTool.ToDrawPoint to
            // about (400,300) in page units, allowing for rounding, and the box's centre must lie
            // on the page.
            foreach (float rotation in new[] { 90f, 270f, 30f })
            {
                page.Rotation = rotation;
                RectangleF bounds = page.GetViewBounds();
                Assert.Equal(10, bounds.X, 2);
                Assert.Equal(20, bounds.Y, 2);
                PointF[] corners = page.GetVertexes();
                Point corner = TalsaRa.DrawTool.ToDrawPoint(Point.Round(corners[2]), page);
                Assert.InRange(corner.X, 398, 401);
                Assert.InRange(corner.Y, 298, 301);
                Assert.True(page.Contains(Point.Round(new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2))));
            }
        }

        [Fact]
        public void TranslateRotateScaleAreUndone()
        {
            DrawRectangle rectangle = new DrawRectangle(new RectangleF(10, 10, 40, 20));
            PointF[] start = rectangle.HandlePoints;
            // Moving by (5,-5) shifts the bounds from (10,10,40,20) to (15,5,40,20).
            rectangle.Translate(5, -5);
            Assert.Equal(new RectangleF(15, 5, 40, 20), rectangle.Bounds);
            // The turn is about the centre (35,15): handle 0 at (15,5) has offset (−20,−10), which
            // a 90 degree turn makes (10,−20), giving (45,−5).
            rectangle.Rotate(90);
            Assert.Equal(45, rectangle.HandlePoints[0].X, 3);
            Assert.Equal(-5, rectangle.HandlePoints[0].Y, 3);
            rectangle.Scale(2, 2);
            // Rectangle is the unturned shape scaled about the same centre: 40x20 becomes 80x40,
            // so x runs from −5 to 75 and y from −5 to 35.
            Assert.Equal(new RectangleF(-5, -5, 80, 40), rectangle.Rectangle);
            // The steps are undone in reverse order, and every handle point must return to start
            // within three decimals.
            rectangle.Scale(rectangle.ScaleX / 2, rectangle.ScaleY / 2);
            rectangle.Rotate(-90);
            rectangle.Translate(-5, 5);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(start[i].X, rectangle.HandlePoints[i].X, 3);
                Assert.Equal(start[i].Y, rectangle.HandlePoints[i].Y, 3);
            }

            // With the shape back at (10,10,40,20), dragging handle 2 to the origin leaves (10,10)
            // in place, and the bounds come out normalised as (0,0,10,10).
            rectangle.SetHandlePoint(2, new PointF(0, 0));
            Assert.Equal(new Rectangle(0, 0, 10, 10), Rectangle.Round(rectangle.Bounds));
        }

        [Fact]
        public void PageImagesShowTheShapes()
        {
            DrawPage page = SamplePage();
            using (Bitmap image = page.ToImage())
            {
                // The image has the page's size; (20,15) is in the red rectangle, and (70,60) is
                // inside the polyline's bend but on none of its segments.
                Assert.Equal(new Size(100, 80), image.Size);
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(20, 15).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(70, 60).ToArgb());
            }
            page.ViewScale = 2;
            page.Rotation = 90;
            using (Bitmap image = page.ToViewImage())
            {
                // At scale 2 with a quarter turn, the 100x80 page becomes 160 wide and 200 high.
                // Page point (x,y) lands at ((80 − y)·2, x·2), so the red (20,15) shows at
                // (130,40).
                Assert.Equal(new Size(160, 200), image.Size);
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(130, 40).ToArgb());
            }
            // A picture away from the page's top-left shows in the thumbnail too.
            page.Objects.Add(new DrawImage(new Size(30, 25), Color.Lime) { Bounds = new RectangleF(55, 45, 30, 25) });
            // DrawToBitmap renders the box as it would show on screen, so these pixels check the
            // thumbnail rather than the page's own image.
            using (DrawPicBox box = new DrawPicBox { Size = new Size(50, 40), Page = page })
            using (Bitmap image = new Bitmap(50, 40))
            {
                box.DrawToBitmap(image, new Rectangle(0, 0, 50, 40));
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(33, 10).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), image.GetPixel(18, 28).ToArgb());
            }
        }

        [Fact]
        public void DocSavedAsPngWritesAFilePerPageAndAsGifAGif()
        {
            DrawDoc doc = new DrawDoc();
            doc.Pages.Add(SamplePage());
            doc.Pages.Add(new DrawPage(new Size(50, 40), Color.Blue));
            string path = TempPath("doc.png");
            // Saving to a .png path writes one file per page next to that path, numbered from 1
            // after the base name: doc1.png and doc2.png.
            doc.Save(path);
            using (Bitmap first = new Bitmap(Path.Combine(Path.GetDirectoryName(path), "doc1.png")))
                Assert.Equal(Color.Red.ToArgb(), first.GetPixel(20, 15).ToArgb());
            using (Bitmap second = new Bitmap(Path.Combine(Path.GetDirectoryName(path), "doc2.png")))
                Assert.Equal(Color.Blue.ToArgb(), second.GetPixel(5, 5).ToArgb());

            string gif = TempPath("doc.gif");
            // libgdiplus adds no frame to a saved image (SaveAdd is not implemented): there the file keeps the first page.
            try { doc.Save(gif); } catch (NotImplementedException) { }
            // Whether one frame or two were written, the file must open as a GIF.
            using (Image image = Image.FromFile(gif))
                Assert.Equal(ImageFormat.Gif, image.RawFormat);
        }

        [Fact]
        public void ClosedCurveStaysClosedInItsCopyAndTwoPointsMakeALine()
        {
            DrawCurve curve = new DrawCurve();
            curve.Add(new PointF(0, 0));
            curve.Add(new PointF(40, 10));
            curve.IsClosed = true;
            // Moving the second point to (40,20) gives bounds (0,0,40,20), spanning the two
            // points.
            curve.SetHandlePoint(1, new PointF(40, 20));
            Assert.Equal(new RectangleF(0, 0, 40, 20), curve.Bounds);
            curve.Add(new PointF(0, 20));
            // The clone keeps IsClosed after a third point is added.
            Assert.True(((DrawCurve)curve.Clone()).IsClosed);

            DrawLines lines = new DrawLines { IsClosed = true };
            Assert.True(((DrawLines)lines.Clone()).IsClosed);
        }

        [Fact]
        public void ImageOfRawBytesDrawsTheClippedPartOfItsPlace()
        {
            // 4x2 pixels of 24-bit BGR bytes: two blue columns, then two red ones.
            byte[] row = { 255, 0, 0, 255, 0, 0, 0, 0, 255, 0, 0, 255 };
            DrawImage image = new DrawImage(4, 2, 24, row.Concat(row).ToArray(), true);
            // The 4x2 pixels stretch over x 40–80 and y 20–40, so each source pixel covers 10x10:
            // x 50 falls in the second column, blue, and x 70 in the third, red.
            image.Bounds = new RectangleF(40, 20, 40, 20);
            using (Bitmap bitmap = new Bitmap(100, 50))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // Drawing with the area (60,0,40,50) paints only from x 60 on, so (50,30) keeps
                // the new bitmap's value, 0, a transparent pixel.
                image.Draw(g, new RectangleF(60, 0, 40, 50));
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(70, 30).ToArgb());
                Assert.Equal(0, bitmap.GetPixel(50, 30).ToArgb());
                // Without an area the whole image is drawn, which fills (50,30) as well.
                image.Draw(g);
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(50, 30).ToArgb());
            }
        }

        [Fact]
        public void TextKeepsItsFormatThroughSvbd()
        {
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap) { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Far, Trimming = StringTrimming.Word };
            DrawPage page = new DrawPage(new Size(200, 100), Color.White);
            // The first text's format sets a flag, both alignments and trimming; the second passes
            // null, which must load back as null rather than as a default format.
            page.Objects.Add(new DrawString("centred", new Font(FontFamily.GenericSansSerif, 10), 12, new RectangleF(0, 0, 200, 50), format));
            page.Objects.Add(new DrawString("plain", new Font(FontFamily.GenericSansSerif, 10), 12, new RectangleF(0, 50, 200, 50), null));
            DrawDoc doc = new DrawDoc();
            doc.Pages.Add(page);
            string path = TempPath("text.svbd");
            doc.Save(path);

            DrawDoc loaded = new DrawDoc(path);
            loaded.Load();
            StringFormat copy = ((DrawString)loaded.Pages[0].Objects[0]).Format;
            Assert.Equal(StringFormatFlags.NoWrap, copy.FormatFlags);
            Assert.Equal(StringAlignment.Center, copy.Alignment);
            Assert.Equal(StringAlignment.Far, copy.LineAlignment);
            Assert.Equal(StringTrimming.Word, copy.Trimming);
            Assert.Equal(page.Objects[0].Bounds, loaded.Pages[0].Objects[0].Bounds);
            Assert.Null(((DrawString)loaded.Pages[0].Objects[1]).Format);
        }

        [Fact]
        public void CopiesPrintEveryPageCollatedOrNot()
        {
            DrawDoc doc = new DrawDoc();
            doc.Pages.Add(new DrawPage(new Size(50, 40), Color.Red));
            doc.Pages.Add(new DrawPage(new Size(50, 40), Color.Blue));
            doc.ActivePageIndex = 0;
            doc.CalculateMaximumPage();
            doc.PrinterSettings.Copies = 2;
            // Colours are sampled 10 pixels right of and below the default margins' top-left
            // corner, where each printed page must show its fill.
            Point inside = new Point(doc.DefaultPageSettings.Margins.Left + 10, doc.DefaultPageSettings.Margins.Top + 10);
            foreach (bool collate in new[] { true, false })
            {
                doc.PrinterSettings.Collate = collate;
                // A fresh PreviewPrintController for each run collects that run's pages as images,
                // in print order, instead of sending them to a printer.
                PreviewPrintController preview = new PreviewPrintController();
                doc.PrintController = preview;
                doc.Print();
                // Two copies of two pages: collated copies repeat the whole document, while
                // uncollated ones repeat each page.
                Color[] expected = collate ? new[] { Color.Red, Color.Blue, Color.Red, Color.Blue } : new[] { Color.Red, Color.Red, Color.Blue, Color.Blue };
                Assert.Equal(expected.Select(c => c.ToArgb()), preview.GetPreviewPageInfo().Select(p => new Bitmap(p.Image).GetPixel(inside.X, inside.Y).ToArgb()));
            }
        }
    }
}
