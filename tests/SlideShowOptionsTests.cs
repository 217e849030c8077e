/*
 * Drives the slide show, the options, the language files and the crash report through the
 * program's real controller and window. Most tests run their bodies through ProgramDomains.Run,
 * which takes raw config entries as its first argument and then the delegates to run. When it is
 * given two delegates, they run as two starts that share one config file, so values saved by the
 * first can be read back by the second. The helpers build the window as startup does and create
 * documents of blank pages. Pump keeps the message loop turning so that timers on this thread
 * fire. Reflection reaches the private members (SetSlideShow, OnKeyDown, thumbWindow) that a user
 * would reach by keys and menus.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Document = DocOrg.Document;
using Application = System.Windows.Forms.Application;
using DrawLib;
using TalsaRa;
using Xunit;

namespace Tests
{
    // Each test that builds the main window runs in an AppDomain of its own: there the Controller,
    // the commands and the options are new, and the config file is the test's own.
    public class SlideShowOptionsTests
    {
        /// <summary>
        /// Setting MainForm comes after the board is constructed, and plug-ins are loaded before
        /// either.
        /// </summary>
        static VirtualBoard NewBoard()
        {
            // As the program starts: plug-ins first (none beside the test host), then the window.
            Controller.GetController().LoadPlugins();
            VirtualBoard board = new VirtualBoard();
            Controller.GetController().MainForm = board;
            // Reading Handle makes WinForms create the native window, so messages and timers for
            // it can run without the form being shown.
            Assert.NotEqual(IntPtr.Zero, board.Handle);
            return board;
        }

        /// <summary>
        /// The DrawDoc constructor already gives one page, so the loop adds pages - 1 more. For
        /// pages = 2 it adds one page, and any value below 2 still leaves a single page.
        /// </summary>
        static DrawDoc NewDoc(int pages)
        {
            DrawDoc doc = new DrawDoc(new Size(40, 30), Color.White);
            for (int i = 1; i < pages; i++)
                doc.Pages.Add(new DrawPage(new Size(40, 30), Color.White));
            return doc;
        }

        static void Pump(int ms)
        {
            // Calls DoEvents about every 5 ms until ms have passed, so Pump(10) gives the timers
            // about two chances to fire.
            for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; System.Threading.Thread.Sleep(5))
                Application.DoEvents();
        }

        [Fact]
        public void SlideShowTurnsTheSlidesOfAllDocumentsOnItsIntervalLoopingUntilEscape()
        {
            ProgramDomains.Run("", null, () =>
            {
                Controller contr = Controller.GetController();
                VirtualBoard board = NewBoard();
                contr.Application.Documents.Add(NewDoc(2));
                contr.Application.Documents.Add(NewDoc(1));
                Pump(200);

                // Records each distinct (document index, page index) pair in the order it appears,
                // and look appends only when the slide differs from the last one. A show that
                // stands still therefore leaves exactly one entry.
                var shown = new List<Tuple<int, int>>();
                Action look = () =>
                {
                    var slide = Tuple.Create(contr.Application.ActiveDocIndex, (contr.Application.ActiveDocument as DrawDoc).ActivePageIndex);
                    if (shown.Count == 0 || !shown.Last().Equals(slide))
                        shown.Add(slide);
                };
                MethodInfo setSlideShow = typeof(VirtualBoard).GetMethod("SetSlideShow", BindingFlags.NonPublic | BindingFlags.Instance);
                // Calls the protected Form.OnKeyDown directly, the same path a real Escape key
                // press takes.
                Action escape = () => typeof(Form).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(board, new object[] { new KeyEventArgs(Keys.Escape) });

                // Not played automatically, the show waits on its first slide.
                setSlideShow.Invoke(board, new object[] { true });
                Assert.Equal(DisplayMode.SlideShow, contr.Options.GUIOptions.DisplayMode);
                // Twenty rounds of about 10 ms watch the show for roughly 200 ms.
                for (int i = 0; i < 20; i++) { Pump(10); look(); }
                Assert.Single(shown);
                escape();
                Assert.Equal(DisplayMode.Normal, contr.Options.GUIOptions.DisplayMode);

                contr.Options.SlideOptions.IsAutoSlideShowPlay = true;
                contr.Options.SlideOptions.SlideShowInterval = 300;
                shown.Clear();
                setSlideShow.Invoke(board, new object[] { true });
                // At 300 ms per slide, six slides need about 1.8 s, and the bound of 600 rounds
                // allows about 6 s before the assertion fails instead of hanging.
                for (int i = 0; i < 600 && shown.Count < 6; i++) { Pump(10); look(); }
                // The active (last) document's slide, then the first document's two slides, and round again.
                Assert.Equal(new[] { Tuple.Create(1, 0), Tuple.Create(0, 0), Tuple.Create(0, 1), Tuple.Create(1, 0), Tuple.Create(0, 0), Tuple.Create(0, 1) }, shown);

                escape();
                Assert.Equal(DisplayMode.Normal, contr.Options.GUIOptions.DisplayMode);
                shown.Clear();
                // After Escape the active slide must stay where the show left it for another 200
                // ms.
                for (int i = 0; i < 20; i++) { Pump(10); look(); }
                Assert.Single(shown);
                board.Dispose();
            });
        }

        [Fact]
        public void SlideShowPlayerHoldsOnPauseOrEditAndWithoutLoopStopsAtTheEnd()
        {
            // This test uses the process-wide controller's options without a fresh domain, so each
            // flag it changes is restored in a finally.
            SlideOptions options = Controller.GetController().Options.SlideOptions;
            SlideShowPlayer player = new SlideShowPlayer();
            // Start with no documents given leaves the player stopped.
            player.Start();
            Assert.True(player.IsStoped);

            player.Start(new List<Document> { NewDoc(2), NewDoc(1) }, 0, 0);
            player.Pause();
            // A paused player does not advance.
            Assert.False(player.Change());
            // Start without arguments resumes the paused show, but edit mode still blocks Change.
            player.Start();
            options.IsSlideShowEdit = true;
            try { Assert.False(player.Change()); }
            finally { options.IsSlideShowEdit = false; }

            options.LoopSlideShow = false;
            try
            {
                // Document 0 has two pages and document 1 has one. The first Change moves to page
                // 1 of document 0, the second moves to document 1, and the third has nowhere to go
                // without looping.
                Assert.True(player.Change() && player.Change());
                Assert.Equal(1, player.ActiveDocIndex);
                Assert.False(player.Change());

                // A single document starts too; an empty document at the end is passed over, not run past.
                player.Pause();
                player.Start(new List<Document> { NewDoc(2) }, 0, 0);
                Assert.True(player.Change());
                // The argument-less DrawDoc is the empty document, so Change finds nothing after
                // document 0 and leaves the index there.
                player.Start(new List<Document> { NewDoc(1), new DrawDoc() }, 0, 0);
                Assert.False(player.Change());
                Assert.Equal(0, player.ActiveDocIndex);
            }
            finally { options.LoopSlideShow = true; }

            // In random order, with the other documents empty, the show stays on its document.
            options.RandomSlideShow = true;
            try
            {
                player.Start(new List<Document> { NewDoc(1), new DrawDoc(), new DrawDoc() }, 0, 0);
                // Change runs on a task with a 5 s limit, so a search that never finds another
                // non-empty document fails the test instead of blocking it.
                Assert.True(System.Threading.Tasks.Task.Run(() => player.Change()).Wait(5000));
                Assert.Equal(0, player.ActiveDocIndex);
            }
            finally { options.RandomSlideShow = false; }
        }

        [Fact]
        public void OptionsFormValuesAreSavedAndReadBackAfterARestartAndUnreadableOnesKeepTheirDefault()
        {
            ProgramDomains.Run("", null, () =>
            {
                Options options = Controller.GetController().Options;
                options.SlideOptions.RandomSlideShow = options.SlideOptions.IsSlideShowEdit = true;
                options.SlideOptions.SlideShowInterval = 2500;
                options.GeneralOptions.AutoReportSend = false;
                options.GUIOptions.ThumbPanelBackColor = Color.Green;
                options.DrawOptions.Width = 9;
                // ApplyOptions must write the form's values back unchanged, or the assertions
                // after the restart fail.
                using (OptionsForm form = new OptionsForm(options))
                    form.ApplyOptions();
                options.Save();
            }, () =>
            {
                // The program started again reads them from the config.
                Options options = Options.Load();
                Assert.True(options.SlideOptions.RandomSlideShow && options.SlideOptions.IsSlideShowEdit);
                Assert.Equal(2500, options.SlideOptions.SlideShowInterval);
                Assert.False(options.GeneralOptions.AutoReportSend);
                // Colors are compared by ARGB because a color read from config is not the named
                // Color.Green, and Color equality also compares that name state.
                Assert.Equal(Color.Green.ToArgb(), options.GUIOptions.ThumbPanelBackColor.ToArgb());
                Assert.Equal(9, options.DrawOptions.Width);
            });
            // With an unreadable interval and a readable loop flag, the interval falls back to its
            // default of 1000 while the loop flag is still read.
            ProgramDomains.Run("<add key=\"SlideShowInterval\" value=\"soon\" /><add key=\"LoopSlideShow\" value=\"False\" />", null, () =>
            {
                SlideOptions options = SlideOptions.Load();
                Assert.Equal(1000, options.SlideShowInterval);
                Assert.False(options.LoopSlideShow);
            });
        }

        [Fact]
        public void ChosenLanguageRetitlesTheCommandsAndPanelsFromItsLngFile()
        {
            ProgramDomains.Run("", null, () =>
            {
                Controller contr = Controller.GetController();
                VirtualBoard board = NewBoard();
                Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Languages"));
                // A GUID file name keeps this locale from clashing with any real .lng file in the
                // Languages folder.
                string name = Guid.NewGuid().ToString(), path = Path.Combine(Application.StartupPath, "Languages", name + ".lng");
                File.WriteAllText(path, "[WORDS]\n&File = &Datei\nShow options = Optionen zeigen\nView = Folien\n");
                try
                {
                    Assert.Contains(name, contr.Options.LocaleOptions.GetLocaleNames());
                    contr.Options.LocaleOptions.LocaleName = name;
                    Assert.Equal("&Datei", Commands.File.Text);
                    Assert.Equal("Optionen zeigen", Commands.SettingsOptions.Description);
                    // Settings has no entry in the file, so it keeps its English text.
                    Assert.Equal("Settings", Commands.Settings.Text);
                    // The thumbnail window's title comes from the View entry, and it is read
                    // through its private field.
                    Assert.Equal("Folien", ((Form)typeof(VirtualBoard).GetField("thumbWindow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board)).Text);

                    contr.Options.LocaleOptions.LocaleName = "English";
                    Assert.Equal("&File", Commands.File.Text);
                }
                finally
                {
                    // Only the file is removed; the Languages folder stays.
                    File.Delete(path);
                    board.Dispose();
                }
            });
        }

        [Fact]
        public void CrashReportWritesTheErrorLogAndSendsOnlyTheChosenFiles()
        {
            // Constructing DalvetoException shows its form modally and returns only after the form
            // closes. The 50 ms timer therefore runs inside that modal loop, finds the form, takes
            // the offered files and the text of the first one, and then closes the form.
            ProgramDomains.Run("", null, () =>
            {
                Controller contr = Controller.GetController();
                contr.Options.GeneralOptions.AutoReportSend = false;
                string[] offered = null;
                string log = null;
                Timer timer = new Timer { Interval = 50 };
                timer.Tick += (sender, e) =>
                {
                    DalvetoExceptionForm form = Application.OpenForms.OfType<DalvetoExceptionForm>().FirstOrDefault();
                    if (form == null)
                        return;
                    timer.Stop();
                    offered = form.SelectedFiles;
                    log = File.ReadAllText(offered[0]);
                    // Setting DialogResult on a modal form closes it, which lets the constructor
                    // return.
                    form.DialogResult = DialogResult.Cancel;
                };
                timer.Start();
                new DalvetoException(new InvalidOperationException("Slide show test failure"));
                // The first offered file is the error log just written, so it is deleted once its
                // text has been read.
                File.Delete(offered[0]);
                Assert.Contains("Slide show test failure", log);
                Assert.Single(offered);

                FileReport[] reports = { new FileReport { Path = offered[0], Description = "Crash log" }, new FileReport { Path = "TalsaRa.log", Description = "Log" } };
                using (FileSendForm form = new FileSendForm(reports))
                {
                    // Unchecking the second entry in the form's only checked list leaves only the
                    // crash log among the selected files.
                    form.Controls.OfType<CheckedListBox>().Single().SetItemChecked(1, false);
                    Assert.Equal(new[] { reports[0] }, form.SelectedFiles);
                }
            });
        }
    }
}
