/*
 * Runs the board's slide, view and print commands end to end, each test inside a fresh AppDomain.
 * The domain's config turns the log off and sets the slide background to red, so later pixel
 * checks can compare against Color.Red. OnBoard writes that config, passes the test delegate
 * through the domain's data and calls RunOnBoard there. RunOnBoard builds the Controller and the
 * VirtualBoard, opens one new document and then hands both to the test. Pump lets queued window
 * messages run after each command, and Field reads the board's private controls by reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DrawLib;
using TalsaRa;
using Xunit;

namespace Tests
{
    // The board's slide, view and print commands, run on a main window in an AppDomain of its own (a Controller and
    // commands of its own, on a config file of the test's own).
    public class PagesViewsTests
    {
        /// <summary>
        /// Unloading the domain in the finally block means statics, such as the Controller that
        /// GetController returns, do not carry over from one test to the next, even when a test
        /// throws.
        /// </summary>
        static void OnBoard(Action<Controller, VirtualBoard> test)
        {
            // A new Guid gives each test its own config file, so tests never share or overwrite
            // one.
            string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            // The slide background is stored as the ARGB integer of red; the thumbnail and print
            // tests read pixels back and compare them with this value.
            File.WriteAllText(config, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings><add key=\"MakeLog\" value=\"False\" />" +
                "<add key=\"SlideBackColor\" value=\"" + Color.Red.ToArgb() + "\" /></appSettings></configuration>");
            // ApplicationBase is the test's own directory, so the new domain loads the same
            // assemblies; only the config file differs.
            AppDomain domain = AppDomain.CreateDomain("board", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            // RunOnBoard reads the delegate back under the same "test" key, so the key must match
            // on both sides.
            domain.SetData("test", test);
            // DoCallBack runs RunOnBoard synchronously in the other domain, and an exception
            // thrown there comes back to this call.
            try { domain.DoCallBack(RunOnBoard); }
            finally { AppDomain.Unload(domain); File.Delete(config); }
        }

        /// <summary>
        /// Runs inside the test's domain: setup, the test delegate, then the watchdog check, in
        /// that order.
        /// </summary>
        static void RunOnBoard()
        {
            try
            {
                // A failing command reports its error in a dialog: closed and told, the test goes on.
                string stuck = null;
                // The watchdog fires every 5 s; stuck keeps only the title of the last modal form
                // it closed.
                Timer watchdog = new Timer { Interval = 5000 };
                // OpenForms is copied with ToArray before any form is closed, because closing a
                // form changes that collection.
                watchdog.Tick += (sender, e) => { foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) if (form.Modal) { stuck = form.Text; form.Close(); } };
                watchdog.Start();
                Controller contr = Controller.GetController();
                // Plug-ins are loaded before the board exists, so the commands run below can find
                // their converters.
                contr.LoadPlugins();
                VirtualBoard board = new VirtualBoard();
                contr.MainForm = board;
                // Reading Handle creates the window without showing it, which the commands and the
                // drawing need.
                Assert.NotEqual(IntPtr.Zero, board.Handle);
                // Every test therefore starts from one document with a single slide; the first
                // test reaches three slides after two inserts.
                Commands.FileNew.Click(null, EventArgs.Empty);
                Pump();
                ((Action<Controller, VirtualBoard>)AppDomain.CurrentDomain.GetData("test"))(contr, board);
                watchdog.Stop();
                // A closed error dialog fails the test only after the test's own assertions have
                // passed.
                Assert.Null(stuck);
                board.Dispose();
            }
            catch (Exception e) { throw new Exception(e.ToString()); }
        }

        /// <summary>
        /// Runs DoEvents for about 200 ms, with 5 ms sleeps, so timers and posted messages finish
        /// before the next assertion.
        /// </summary>
        static void Pump()
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(200); DateTime.Now < end; System.Threading.Thread.Sleep(5))
                Application.DoEvents();
        }

        /// <summary>
        /// GetField returns null for an unknown or public name, so a wrong name fails here with a
        /// NullReferenceException.
        /// </summary>
        static T Field<T>(VirtualBoard board, string name)
        {
            return (T)typeof(VirtualBoard).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board);
        }

        static void Run(Command command)
        {
            command.Click(null, EventArgs.Empty);
            Pump();
        }

        [Fact]
        public void SlidesInsertedRotatedAndRemovedShowInTheExplorerAndThumbnails()
        {
            OnBoard((contr, board) =>
            {
                DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
                // The explorer's top nodes are keyed by document ID, and their children are the
                // slide nodes, named after page IDs.
                TreeNodeCollection nodes = Field<TreeView>(board, "docTreeView").Nodes[doc.ID].Nodes;
                ThumbnailPanel thumbs = Field<ThumbnailPanel>(board, "thumbPanel");

                Run(Commands.SlideInsertBlankAfter);
                // Inserting first leaves the new slide active at index 0, after the insert-after
                // made the second page.
                Run(Commands.SlideInsertBlankFirst);
                Assert.Equal(3, doc.Pages.Count);
                Assert.Equal(0, doc.ActivePageIndex);
                // Tree node order must follow page order exactly.
                Assert.Equal(new[] { doc.Pages[0].ID, doc.Pages[1].ID, doc.Pages[2].ID }, new[] { nodes[0].Name, nodes[1].Name, nodes[2].Name });
                Assert.Equal(3, thumbs.DrawBoxes.Count);
                Assert.Same(doc.Pages[0], thumbs.DrawBoxes[0].Page);

                // Before the first slide and after the last there is nothing to go to.
                Run(Commands.SlidePrev);
                Assert.Equal(0, doc.ActivePageIndex);
                // The last slide is made active directly, so SlideNext has nothing to move to.
                doc.ActivePageIndex = 2;
                Run(Commands.SlideNext);
                Assert.Equal(2, doc.ActivePageIndex);

                // A turned slide is turned in its thumbnail: the wide red page stands upright in the box.
                doc.Pages[2].Size = new SizeF(40, 20);
                DrawBox box = thumbs.DrawBoxes[2];
                // Each call renders the DrawBox into a fresh bitmap, so it reflects the page as it
                // is at that moment.
                Func<int, int, Color> pixel = (x, y) =>
                {
                    using (Bitmap image = new Bitmap(box.Width, box.Height))
                    {
                        box.DrawToBitmap(image, new Rectangle(Point.Empty, box.Size));
                        return image.GetPixel(x, y);
                    }
                };
                // The 40x20 page is wider than tall: red reaches the left edge at mid-height but
                // not the top centre, as the page is letterboxed in the box.
                Assert.Equal(Color.Red.ToArgb(), pixel(1, box.Height / 2).ToArgb());
                Assert.NotEqual(Color.Red.ToArgb(), pixel(box.Width / 2, 1).ToArgb());
                // After a 90° turn the page stands 20 wide and 40 tall, so red now reaches the top
                // centre and leaves the left edge.
                Run(Commands.SlideRotateRight);
                Assert.Equal(90, doc.Pages[2].Rotation);
                Assert.NotEqual(Color.Red.ToArgb(), pixel(1, box.Height / 2).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), pixel(box.Width / 2, 1).ToArgb());

                Run(Commands.ViewExplorerPanel);
                NetTreeView tree = Field<NetTreeView>(board, "docTreeView");
                // With one selection only, a node added as a range is selected as one node is.
                tree.MultiSelect = false;
                tree.SelectedNodes.AddRange(new[] { nodes[0] });
                tree.MultiSelect = true;
                Assert.Equal(0, doc.ActivePageIndex);
                // Selecting the node also makes its slide the active page and paints the node in
                // the highlight colour.
                Assert.Equal(SystemColors.Highlight, nodes[0].BackColor);

                // The first two slides dragged onto the last one in the explorer go after it.
                DrawPage[] pages = doc.Pages.ToArray();
                // The drag start is skipped, so the pages being dragged are set in the private
                // dragPages field that the drop handler reads.
                typeof(VirtualBoard).GetField("dragPages", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(board, new List<DrawPage> { pages[0], pages[1] });
                // DragEventArgs carries screen coordinates, so the point 2 px inside node 2's
                // bounds is converted to screen space.
                Point drop = tree.PointToScreen(new Point(nodes[2].Bounds.X + 2, nodes[2].Bounds.Y + 2));
                // OnDragDrop is protected, so it is invoked by reflection; the data object carries
                // the document ID.
                typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] {
                    new DragEventArgs(new DataObject(new[] { doc.ID }), 0, drop.X, drop.Y, DragDropEffects.All, DragDropEffects.Copy) });
                // pages[2] moves to the front and the two dragged pages follow it in their own
                // order; the tree nodes follow the same order.
                Assert.Equal(new[] { pages[2], pages[0], pages[1] }, doc.Pages);
                Assert.Equal(new[] { pages[2].ID, pages[0].ID, pages[1].ID }, new[] { nodes[0].Name, nodes[1].Name, nodes[2].Name });

                DrawPage last = doc.Pages[2];
                // The assertions take the current slide to be the last one here; it leaves the
                // pages, the tree and the thumbnails alike.
                Run(Commands.SlideRemoveCurrent);
                Assert.Equal(2, doc.Pages.Count);
                Assert.DoesNotContain(last, doc.Pages);
                Assert.Equal(2, nodes.Count);
                Assert.Equal(2, thumbs.DrawBoxes.Count);

                // In the slide show the slides are not edited.
                contr.Options.GUIOptions.DisplayMode = DisplayMode.SlideShow;
                Run(Commands.SlideInsertBlankLast);
                // Both commands are ignored in slide show mode, so the count stays at 2.
                Run(Commands.SlideRemoveAll);
                Assert.Equal(2, doc.Pages.Count);
                // Normal mode is restored so the commands that follow act again.
                contr.Options.GUIOptions.DisplayMode = DisplayMode.Normal;

                // The thumbnails of a new document do not follow the one shown before it.
                Run(Commands.FileNew);
                DrawDoc other = contr.Application.ActiveDocument as DrawDoc;
                // The change goes to the first document only; the panel must keep showing the new
                // document's single page.
                doc.Pages[1] = new DrawPage(new Size(40, 30), Color.White);
                Assert.Same(other.Pages[0], thumbs.DrawBoxes.Single().Page);

                // A document without slides still tells its place in the status bar, with the pointer tool on too.
                Run(Commands.ToolsPointer);
                doc.Pages.Clear();
                // Making the emptied document active again makes the status bar recompute its
                // numbers.
                contr.Application.ActiveDocument = doc;
                Pump();
                // The label reports this document as the first of two, with 0 of 0 slides.
                Assert.Equal("Document 1 of 2     Slide 0 of 0", Field<ToolStripStatusLabel>(board, "statusNumberLabel").Text);
            });
        }

        [Fact]
        public void FitToPageAndToVisibleScaleTheSlideToTheActiveDocumentsBox()
        {
            OnBoard((contr, board) =>
            {
                DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
                // The size comes from the DrawBox of the DrawForm that the dock panel shows as
                // active.
                Size box = ((DrawForm)Field<WeifenLuo.WinFormsUI.Docking.DockPanel>(board, "dockPanel").ActiveDocument).DrawBox.Size;
                SizeF page = doc.ActivePage.Size;
                TrackBar zoom = Field<TrackBar>(board, "zoomTrackBar");

                Run(Commands.SlideViewModeZoom);
                // Fit takes the smaller ratio: a 400x300 box and an 800x400 page give min(0.5,
                // 0.75) = 0.5.
                float fit = Math.Min(box.Width / page.Width, box.Height / page.Height);
                Assert.Equal(fit, doc.ViewScale, 3);
                // The slider holds the scale as a whole percent, truncated.
                Assert.Equal((int)(fit * 100), zoom.Value);
                // The page is centred horizontally, with one pixel allowed for rounding.
                Assert.InRange(doc.ActivePage.Location.X, (box.Width - page.Width * fit) / 2 - 1, (box.Width - page.Width * fit) / 2);

                // Stretch scales each axis on its own to fill the box and puts the page at the
                // origin.
                Run(Commands.SlideViewModeStretch);
                Assert.Equal(box.Width / page.Width, doc.ViewScaleX, 3);
                Assert.Equal(box.Height / page.Height, doc.ViewScaleY, 3);
                Assert.Equal(PointF.Empty, doc.ActivePage.Location);

                // The zoom slider sets the scale; "non zoom" takes it back to 100%.
                zoom.Value = 250;
                Assert.Equal(2.5f, doc.ActivePage.ViewScale);
                Run(Commands.ToolsZoomNon);
                Assert.Equal(1f, doc.ViewScale);
                Assert.Equal(100, zoom.Value);
            });
        }

        [Fact]
        public void PrintedDocumentRendersEachSlideOnAPageAndPrintsAgainAfterThePreview()
        {
            OnBoard((contr, board) =>
            {
                DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
                // The new slide is given a blue background, while the first keeps the red one from
                // the config.
                Run(Commands.SlideInsertBlankLast);
                doc.Pages[1].BackColor = Color.Blue;

                // The preview closes as soon as it shows; the document is then left to print on the printer.
                Timer close = new Timer { Interval = 500 };
                // The timer stops itself first, so it closes the preview only once.
                close.Tick += (sender, e) => { close.Stop(); Field<PrintPreviewDialog>(board, "printPreviewDialog").Close(); };
                close.Start();
                Run(Commands.FilePrintPreview);
                // Once the preview is closed, the document's print controller is no longer a
                // preview one.
                Assert.False(doc.PrintController.IsPreview);

                // A PreviewPrintController renders each page to an image in memory, so no printer
                // is needed.
                PreviewPrintController preview = new PreviewPrintController();
                doc.PrintController = preview;
                doc.Print();
                // There is one entry per printed page, and there must be one per slide.
                PreviewPageInfo[] pages = preview.GetPreviewPageInfo();
                Assert.Equal(2, pages.Length);
                // The sample point sits 10 px inside the top-left margins, where the slide is
                // drawn.
                Point inside = new Point(doc.DefaultPageSettings.Margins.Left + 10, doc.DefaultPageSettings.Margins.Top + 10);
                foreach (var slide in new[] { Tuple.Create(0, Color.Red), Tuple.Create(1, Color.Blue) })
                    using (Bitmap image = new Bitmap(pages[slide.Item1].Image))
                        Assert.Equal(slide.Item2.ToArgb(), image.GetPixel(inside.X, inside.Y).ToArgb());
            });
        }
    }
}
