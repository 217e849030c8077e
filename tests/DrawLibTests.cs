using System;
using System.Drawing;
using System.IO;
using System.Linq;
using DrawLib;
using Xunit;

namespace Tests
{
    public class DrawLibTests
    {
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
                DrawObject a = page.Objects[i], b = copy.Objects[a.ID];
                Assert.Equal(a.HandlePoints, b.HandlePoints);
                Assert.Equal(a.Rotation, b.Rotation);
                Assert.Equal(a.Filled, b.Filled);
                Assert.Equal(a.Pen.Color.ToArgb(), b.Pen.Color.ToArgb());
                Assert.Equal(a.Pen.Width, b.Pen.Width);
            }
            Assert.Equal(page.ToImage().GetPixel(20, 15), copy.ToImage().GetPixel(20, 15));
            Assert.Equal("text", ((DrawString)loaded.Pages[1].Objects[0]).String);

            // A file that holds other types than a board's is refused, not built.
            using (FileStream fs = File.Create(path))
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(fs, new Version(1, 0));
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => new DrawDoc(path).Load());
        }

        [Fact]
        public void HitTestingFindsTopmostShapeAndSelectionSetsTheFlag()
        {
            DrawPage page = SamplePage();
            DrawObject rectangle = page.Objects[0], lines = page.Objects[1];
            DrawRectangle outline = new DrawRectangle(new RectangleF(0, 0, 30, 30));
            page.Objects.Add(outline);

            Assert.Same(rectangle, page.GetObject(new PointF(35, 25), 2));
            Assert.Same(outline, page.GetObject(new PointF(30, 20), 2));
            Assert.Null(page.GetObject(new PointF(5, 75), 2));
            Assert.Same(lines, page.GetObject(new PointF(70, 53), 5));
            Assert.Equal(new[] { outline, rectangle }, page.GetObjects(new PointF(30, 15), 2));
            Assert.Equal(new[] { rectangle }, page.GetObjects(new RectangleF(5, 5, 40, 40)));

            int updates = 0;
            page.Updated += (sender, e) => updates++;
            page.SelectedObjects.Add(lines);
            Assert.True(lines.Selected);
            Assert.Equal(1, updates);
            page.Objects.Remove(lines);
            Assert.False(lines.Selected);
            Assert.Empty(page.SelectedObjects);
            Assert.Equal(2, updates);
            page.SelectedObjects.Clear();
            Assert.Equal(3, updates);
            page.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Assert.Equal(4, updates);
        }

        [Fact]
        public void TurnedPageLiesInTheScrollAreaAndToolsMapItsCorners()
        {
            DrawPage page = new DrawPage(new Size(400, 300), Color.White) { Location = new PointF(10, 20), ViewScale = 1.5f };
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
            rectangle.Translate(5, -5);
            Assert.Equal(new RectangleF(15, 5, 40, 20), rectangle.Bounds);
            rectangle.Rotate(90);
            Assert.Equal(45, rectangle.HandlePoints[0].X, 3);
            Assert.Equal(-5, rectangle.HandlePoints[0].Y, 3);
            rectangle.Scale(2, 2);
            Assert.Equal(new RectangleF(-5, -5, 80, 40), rectangle.Rectangle);
            rectangle.Scale(rectangle.ScaleX / 2, rectangle.ScaleY / 2);
            rectangle.Rotate(-90);
            rectangle.Translate(-5, 5);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(start[i].X, rectangle.HandlePoints[i].X, 3);
                Assert.Equal(start[i].Y, rectangle.HandlePoints[i].Y, 3);
            }

            rectangle.SetHandlePoint(2, new PointF(0, 0));
            Assert.Equal(new Rectangle(0, 0, 10, 10), Rectangle.Round(rectangle.Bounds));
        }

        [Fact]
        public void PageImagesShowTheShapes()
        {
            DrawPage page = SamplePage();
            using (Bitmap image = page.ToImage())
            {
                Assert.Equal(new Size(100, 80), image.Size);
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(20, 15).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(70, 60).ToArgb());
            }
            page.ViewScale = 2;
            page.Rotation = 90;
            using (Bitmap image = page.ToViewImage())
            {
                Assert.Equal(new Size(160, 200), image.Size);
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(130, 40).ToArgb());
            }
            using (DrawPicBox box = new DrawPicBox { Size = new Size(50, 40), Page = page })
            using (Bitmap image = new Bitmap(50, 40))
            {
                box.DrawToBitmap(image, new Rectangle(0, 0, 50, 40));
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(33, 10).ToArgb());
            }
        }

        [Fact]
        public void DocSavedAsPngWritesAFilePerPage()
        {
            DrawDoc doc = new DrawDoc();
            doc.Pages.Add(SamplePage());
            doc.Pages.Add(new DrawPage(new Size(50, 40), Color.Blue));
            string path = TempPath("doc.png");
            doc.Save(path);
            using (Bitmap first = new Bitmap(Path.Combine(Path.GetDirectoryName(path), "doc1.png")))
                Assert.Equal(Color.Red.ToArgb(), first.GetPixel(20, 15).ToArgb());
            using (Bitmap second = new Bitmap(Path.Combine(Path.GetDirectoryName(path), "doc2.png")))
                Assert.Equal(Color.Blue.ToArgb(), second.GetPixel(5, 5).ToArgb());
        }
    }
}
