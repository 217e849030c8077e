/*
 * Tests the per-page undo log, the ini and locale lookup, the saving of drawing and slide options
 * through the config, the CRC-32 hash and the cancelling of a worker thread. Most of them use the
 * one controller the process has, so the assembly attribute makes the tests run one at a time. The
 * options test saves in one program start and loads in another, sharing the exe config file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using ConfigOrg;
using DrawLib;
using TalsaRa;
using Xunit;

// Controller is one per process: the tests that share its documents must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class TalsaRaTests
    {
        [Fact]
        public void ActionLogUndoesAndRedoesPerPageAndStampsChanges()
        {
            Controller contr = Controller.GetController();
            DrawDoc doc = new DrawDoc(new Size(100, 100), Color.White);
            DrawPage page1 = doc.Pages[0], page2 = new DrawPage(new Size(100, 100), Color.White);
            doc.Pages.Add(page2);
            // The document joins the shared controller so that the log can find it by ID during
            // undo and redo, and the finally removes it again.
            contr.Application.Documents.Add(doc);
            try
            {
                ActionLog log = new ActionLog();
                // The one-second margins on both sides keep the clock's resolution from deciding
                // the range checks.
                DateTime before = DateTime.Now.AddSeconds(-1);
                DrawObject line1 = new DrawLine(new Point(1, 1), new Point(9, 9)), line2 = new DrawLine(new Point(2, 2), new Point(8, 8));
                foreach (var pair in new[] { Tuple.Create(page1, line1), Tuple.Create(page2, line2) })
                {
                    pair.Item1.Objects.Add(pair.Item2);
                    log.AddAction(new ActionRecord(doc.ID, pair.Item1.ID, DateTime.Now, new[] { ActionCommand.Add, ActionCommand.Object },
                        new object[] { new DrawObject[] { pair.Item2 } }), false);
                }
                DateTime after = DateTime.Now.AddSeconds(1);
                Assert.Equal(2, log.GetRange(before, ActionLog.ActionDateTimeKind.After).Length);
                Assert.False(log.Contains(after, ActionLog.ActionDateTimeKind.After));

                // Undo is keyed by document and page IDs, so undoing page1 removes only line1 and
                // leaves page2 and its redo state untouched.
                log.Undo(doc.ID, page1.ID);
                Assert.Empty(page1.Objects);
                Assert.Single(page2.Objects);
                Assert.False(log.IsUndo(doc.ID, page1.ID));
                Assert.True(log.IsRedo(doc.ID, page1.ID));
                Assert.False(log.IsRedo(doc.ID, page2.ID));
                // The undone record leaves the range, but the undo itself is a change.
                Assert.Single(log.GetRange());
                // The undo is stamped with the current time, so a check from 500 ms back finds it.
                Assert.True(log.Contains(DateTime.Now.AddMilliseconds(-500), ActionLog.ActionDateTimeKind.After));

                log.Redo(doc.ID, page1.ID);
                Assert.Same(line1, page1.Objects[0]);
                Assert.True(log.IsUndo(doc.ID, page1.ID));
                Assert.False(log.IsRedo(doc.ID, page1.ID));
            }
            finally
            {
                contr.Application.Documents.Remove(doc);
            }
        }

        [Fact]
        public void IniDocLooksUpSectionKeysAndLocaleFallsBackToTheKey()
        {
            string dir = Path.Combine(System.Windows.Forms.Application.StartupPath, "Languages"), path = Path.Combine(dir, "Test.lng");
            // The test deletes the Languages folder afterwards only if the folder did not exist
            // before it ran.
            bool isNewDir = !Directory.Exists(dir);
            Directory.CreateDirectory(dir);
            // The line starting with a semicolon is a comment. Spaces around the equals sign are
            // dropped, and a key is split at its first equals sign only, so Url yields a=b.
            File.WriteAllText(path, "; comment\n[WORDS]\nError = Fehler\nUrl=a=b\n", Encoding.UTF8);
            LocaleOptions locale = Controller.GetController().Options.LocaleOptions;
            try
            {
                IniDoc doc = new IniDoc(path);
                Assert.Equal("Fehler", doc["WORDS"]["Error"]);
                Assert.Equal("a=b", doc["WORDS"]["Url"]);
                Assert.Throws<KeyNotFoundException>(() => doc["WORDS"]["Warning"]);
                Assert.Throws<KeyNotFoundException>(() => doc["OTHER"]);
                Assert.Throws<FileNotFoundException>(() => new IniDoc(path + ".missing"));

                locale.LocaleName = "Test";
                Assert.Equal("Fehler", LocaleOptions.GetLocaleString("WORDS", "Error"));
                // A key missing from the locale file comes back as the key itself, and a locale
                // with no file does the same for every key.
                Assert.Equal("Warning", LocaleOptions.GetLocaleString("WORDS", "Warning"));
                locale.LocaleName = "Missing";
                Assert.Equal("Error", LocaleOptions.GetLocaleString("WORDS", "Error"));
            }
            finally
            {
                // The locale goes back to English so that later tests see the default texts.
                locale.LocaleName = "English";
                File.Delete(path);
                if (isNewDir)
                    Directory.Delete(dir);
            }
        }

        [Fact]
        public void DrawAndSlideOptionsAreSavedAndLoadedThroughTheConfig()
        {
            // Each side runs as a program of its own with the same exe config file.
            ProgramDomains.Run("", null, SaveOptions, LoadOptions);
        }

        static void SaveOptions()
        {
            // Runs in the first start and writes each option to the config file.
            new DrawOptions { Color = Color.Red, Width = 7, DashStyle = DashStyle.Dot, Font = new Font(FontFamily.GenericSerif, 20, FontStyle.Bold),
                IsFillFigure = true, UseCustomRotate = true, RotateAngle = 45.5f }.Save();
            new SlideOptions { BlankSlideSize = new Size(640, 480), SlideBackColor = Color.Blue, RotateAngle = 12.5f, LoopSlideShow = false }.Save();
        }

        static void LoadOptions()
        {
            // Runs in the second start and must find every value saved by SaveOptions.
            DrawOptions draw = DrawOptions.Load();
            Assert.Equal(Color.Red.ToArgb(), draw.Color.ToArgb());
            Assert.Equal(7, draw.Width);
            Assert.Equal(DashStyle.Dot, draw.DashStyle);
            Assert.Equal(20, draw.Font.Size);
            Assert.True(draw.Font.Bold);
            Assert.True(draw.IsFillFigure && draw.UseCustomRotate);
            Assert.Equal(45.5f, draw.RotateAngle);
            // Each read of the pen is a new pen of the options.
            Assert.NotSame(draw.Pen, draw.Pen);
            Assert.Equal(DashStyle.Dot, draw.Pen.DashStyle);

            SlideOptions slide = SlideOptions.Load();
            Assert.Equal(new Size(640, 480), slide.BlankSlideSize);
            Assert.Equal(Color.Blue.ToArgb(), slide.SlideBackColor.ToArgb());
            Assert.Equal(12.5f, slide.RotateAngle);
            Assert.False(slide.LoopSlideShow);
        }

        [Fact]
        public void Crc32HashesTheCheckVector()
        {
            CRC32 crc = new CRC32();
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            // 0xCBF43926 is the standard CRC-32 check value for the ASCII text 123456789, compared
            // in the machine's byte order.
            Assert.Equal(BitConverter.GetBytes(0xCBF43926u), crc.ComputeHash(data));
            // Hashing the same data a second time must give the same result, which shows the
            // hasher starts fresh on each call.
            Assert.Equal(BitConverter.GetBytes(0xCBF43926u), crc.ComputeHash(data));
        }

        [Fact]
        public void StoppedWorkerCompletesOnceAsCancelled()
        {
            var started = new System.Threading.ManualResetEvent(false);
            var completions = new List<bool>();
            ThreadWorker worker = new ThreadWorker("Stop");
            // The work sleeps forever, so only StopImmediately can end it. The started event
            // ensures that the stop comes while the work is really running.
            worker.DoWork += (sender, e) => { started.Set(); System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite); };
            worker.RunWorkerCompleted += (sender, e) => { lock (completions) completions.Add(e.Cancelled); };
            worker.RunWorkerAsync();
            started.WaitOne();
            worker.StopImmediately();
            // Waits up to 100 × 20 ms = 2 s for the worker to stop being busy, then 200 ms more so
            // that a late second completion would still be recorded.
            for (int i = 0; i < 100 && worker.IsBusy; i++)
                System.Threading.Thread.Sleep(20);
            System.Threading.Thread.Sleep(200);
            // RunWorkerCompleted may run on another thread, hence the lock. Exactly one
            // completion, marked cancelled, must have been recorded.
            lock (completions)
                Assert.Equal(new[] { true }, completions);
        }
    }
}
