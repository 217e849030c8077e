/*
 * Runs end-to-end tests of the main window, each test's steps passed to ProgramDomains.Run so
 * every step gets a fresh AppDomain and Controller. In the config, automatic report sending is
 * off, and NoErrors runs after each step to require that no error report was captured. Start
 * builds the board with the plug-ins from bin/Plugins and starts a timer that takes down any
 * DalvetoExceptionForm and records its report. Click, Drag, Clicks and Send drive the UI by
 * clicking commands and raising the DrawBox's protected mouse and key handlers. Active, Box and
 * Objects re-read the active document on every access, so they follow whichever document was last
 * activated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DocOrg;
using DrawLib;
using TalsaRa;
using Xunit;
using Application = System.Windows.Forms.Application;

namespace Tests
{
    // The jobs of the main window, run as the program joins them: each test is a program of its own (an
    // AppDomain with its own Controller, commands and config), its board built as Program.Main builds it
    // with the plug-ins of bin/Plugins/, commands clicked and mouse events sent to the document's DrawBox.
    public class ProgramTests
    {
        /// <summary>
        /// Statics are per domain, so each step fills its own list, and NoErrors checks it in that
        /// same domain.
        /// </summary>
        static readonly List<string> errors = new List<string>();

        static void Run(params CrossAppDomainDelegate[] steps)
        {
            // The fragment is placed inside appSettings, and NoErrors is passed as the check to
            // run after each step.
            ProgramDomains.Run("<add key=\"AutoReportSend\" value=\"False\" />", NoErrors, steps);
        }

        static void NoErrors() { Assert.Empty(errors); }

        static VirtualBoard Start()
        {
            Controller contr = Controller.GetController();
            // The plug-in folder is found four levels up from the test output directory, so the
            // path depends on the build layout.
            string plugins = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "bin", "Plugins");
            // Plug-in lists are keyed by the type's full name string, which is also how tests look
            // them up later.
            foreach (Type type in new[] { typeof(Document), typeof(IDocConverter), typeof(IDocSaver) })
                contr.Plugins.Add(type.ToString(), PluginCollection.Load(plugins, type, true));
            VirtualBoard board = new VirtualBoard();
            contr.MainForm = board;
            // CreateControl, then reading Handle, gives the board a window without showing it.
            board.CreateControl();
            Assert.NotEqual(IntPtr.Zero, board.Handle);
            // An error report the program would show is taken down and kept.
            Timer timer = new Timer { Interval = 50, Enabled = true };
            // Every 50 ms, each open error form is read through the first of its SelectedFiles
            // into errors. Setting DialogResult then closes the form.
            timer.Tick += (sender, e) =>
            {
                foreach (DalvetoExceptionForm form in Application.OpenForms.OfType<DalvetoExceptionForm>().ToArray())
                {
                    errors.Add(File.ReadAllText(form.SelectedFiles[0]));
                    form.DialogResult = DialogResult.Cancel;
                }
            };
            return board;
        }

        /// <summary>
        /// Each command is followed by 50 ms of pumping, so posted work lands before the next step.
        /// </summary>
        static void Click(Command command) { command.Click(null, EventArgs.Empty); Pump(50); }

        static void Pump(int ms)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; System.Threading.Thread.Sleep(5))
                Application.DoEvents();
        }

        /// <summary>
        /// It takes object, not VirtualBoard, but still looks the field up on VirtualBoard.
        /// </summary>
        static T Field<T>(object board, string name)
        {
            return (T)typeof(VirtualBoard).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board);
        }

        /// <summary>
        /// The cast throws if the active document is not a DrawDoc.
        /// </summary>
        static DrawDoc Active { get { return (DrawDoc)Controller.GetController().Application.ActiveDocument; } }

        /// <summary>
        /// ChildForms maps each document to its form; the DrawForm's DrawBox receives the mouse and
        /// key events.
        /// </summary>
        static DrawBox Box { get { return ((DrawForm)Controller.GetController().ChildForms[Active]).DrawBox; } }

        /// <summary>
        /// Builds "On" + e, so "MouseDown" calls OnMouseDown. The event is raised without any real
        /// window message.
        /// </summary>
        static void Send(Control control, string e, object args)
        {
            typeof(Control).GetMethod("On" + e, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new[] { args });
        }

        // Presses at the first point, moves through the others and lets go at the last.
        static void Drag(params int[] xy)
        {
            // Takes x,y pairs: Drag(10, 10, 30, 40) gives enter, down and move at (10,10), then
            // move and up at (30,40). A single pair is a click.
            DrawBox box = Box;
            for (int i = 0; i < xy.Length; i += 2)
            {
                MouseEventArgs args = new MouseEventArgs(MouseButtons.Left, 1, xy[i], xy[i + 1], 0);
                if (i == 0)
                {
                    Send(box, "MouseEnter", EventArgs.Empty);
                    Send(box, "MouseDown", args);
                }
                Send(box, "MouseMove", args);
                if (i == xy.Length - 2)
                    Send(box, "MouseUp", args);
            }
        }

        // Clicks each point in turn, then Escape ends the shape.
        static void Clicks(params int[] xy)
        {
            // Each point is its own press and release, as separate clicks are, before Escape is
            // sent.
            for (int i = 0; i < xy.Length; i += 2)
                Drag(xy[i], xy[i + 1]);
            Send(Box, "KeyDown", new KeyEventArgs(Keys.Escape));
        }

        /// <summary>
        /// Returns a snapshot array, so later changes to the page do not alter arrays already
        /// taken.
        /// </summary>
        static DrawObject[] Objects { get { return Active.ActivePage.Objects.ToArray(); } }

        [Fact]
        public void StartShowsTheWindowWithItsPanelsAndBoundCommandsAndClosingEndsTheProgram()
        {
            // The second delegate is a second step in a new domain, so the window size it reads
            // must have been saved by the first step's close.
            Run(() =>
            {
                Controller contr = Controller.GetController();
                VirtualBoard board = Start();
                Assert.NotNull(board.MainMenuStrip);
                Assert.True(Field<ToolStrip>(board, "toolStrip").Items.Count > 0 && Field<StatusStrip>(board, "statusStrip").Items.Count > 0);
                foreach (string window in new[] { "explorerWindow", "thumbWindow", "paintWindow" })
                    Assert.NotNull(Field<Form>(board, window));
                // The converter plug-ins must include one whose type name is ImageDocConverter.
                Assert.Contains(contr.Plugins[typeof(IDocConverter).ToString()], p => p.GetTypes(false).Contains("ImageDocConverter"));

                Click(Commands.FileNew);
                Assert.Single(contr.Application.Documents);
                Assert.IsType<DrawForm>(contr.ChildForms[Active]);

                board.ClientSize = new Size(640, 400);
                // The window is put back to Normal before closing, so the client size set above is
                // the one kept.
                board.WindowState = FormWindowState.Normal;
                board.Close();
                // Closing the board also closes every document.
                Assert.Empty(contr.Application.Documents);
            }, () => Assert.Equal(new Size(640, 400), GUIOptions.Load().WindowSize));
        }

        [Fact]
        public void OpenedFilesBecomeDocumentsUnsupportedOnesAreSkippedAndCloseCommandsCloseThem()
        {
            Run(() =>
            {
                Controller contr = Controller.GetController();
                VirtualBoard board = Start();
                string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
                try
                {
                    // Four files go in the folder: a saved board with one line, a PNG, a text file
                    // and one of an extension no loader takes.
                    DrawDoc saved = new DrawDoc(new Size(100, 80), Color.Black);
                    saved.Pages[0].Objects.Add(new DrawLine(new Point(1, 1), new Point(50, 40)));
                    saved.Save(Path.Combine(dir, "board.svbd"));
                    using (Bitmap image = new Bitmap(30, 20))
                        image.Save(Path.Combine(dir, "picture.png"));
                    File.WriteAllText(Path.Combine(dir, "notes.txt"), "Hello board");
                    File.WriteAllText(Path.Combine(dir, "data.xyz"), "?");

                    // Dropped on the window.
                    Send(board, "DragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, Directory.GetFiles(dir)), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                    // Files load in the background, so this polls for up to 400 × 25 ms = 10 s
                    // until three documents exist. Another 500 ms then gives any unwanted fourth
                    // document time to appear.
                    for (int i = 0; i < 400 && contr.Application.Documents.Count < 3; i++)
                        Pump(25);
                    Pump(500);
                    // Documents are named by file name without extension; data.xyz produces none.
                    Assert.Equal(new[] { "board", "notes", "picture" }, contr.Application.Documents.Select(d => d.Name).OrderBy(n => n));
                    DrawDoc board1 = (DrawDoc)contr.Application.Documents.Single(d => d.Name == "board");
                    Assert.IsType<DrawLine>(board1.Pages[0].Objects.Single());
                    Assert.IsType<DrawImage>(((DrawDoc)contr.Application.Documents.Single(d => d.Name == "picture")).Pages[0].Objects.Single());

                    contr.Application.ActiveDocument = board1;
                    Click(Commands.FileCloseAllButThisOne);
                    // Every document but the active one was closed.
                    Assert.Same(board1, contr.Application.Documents.Single());
                    Click(Commands.FileNew);
                    Click(Commands.FileClose);
                    // FileClose closes only the new, active document.
                    Assert.Same(board1, contr.Application.Documents.Single());
                    Click(Commands.FileCloseAll);
                    Assert.Empty(contr.Application.Documents);
                    // Closing all documents also removes every child form.
                    Assert.Empty(contr.ChildForms);

                    // In select order too, the documents join the open ones on the UI thread.
                    var threads = new List<int>();
                    // Records the thread of every AddedDoc event.
                    contr.Application.AddedDoc += (sender, e) => threads.Add(System.Threading.Thread.CurrentThread.ManagedThreadId);
                    contr.Options.GeneralOptions.OpenSelectOrder = true;
                    Send(board, "DragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, Directory.GetFiles(dir)), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                    for (int i = 0; i < 400 && contr.Application.Documents.Count < 3; i++)
                        Pump(25);
                    Assert.Equal(new[] { "board", "notes", "picture" }, contr.Application.Documents.Select(d => d.Name).OrderBy(n => n));
                    // All three documents were added on the test's own thread, which runs the
                    // window.
                    Assert.Equal(Enumerable.Repeat(System.Threading.Thread.CurrentThread.ManagedThreadId, 3), threads);
                }
                finally
                {
                    Directory.Delete(dir, true);
                    board.Dispose();
                }
            });
        }

        [Fact]
        public void ArchiveOpensTheFilesItHoldsAndAnUnpackedHelpFolderOpensAsOneDocument()
        {
            Run(() =>
            {
                Controller contr = Controller.GetController();
                VirtualBoard board = Start();
                string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
                try
                {
                    using (Bitmap image = new Bitmap(30, 20))
                        image.Save(Path.Combine(dir, "picture.png"));
                    File.WriteAllText(Path.Combine(dir, "notes.txt"), "Hello board");
                    // An external archiver process zips the two files into pack.zip in the same
                    // folder, and the test waits for it to exit.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("7z", "a -tzip pack.zip picture.png notes.txt") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();

                    // The files loader opens the archive and makes one document of each file it
                    // holds.
                    contr.Loaders[ContentType.Files].Load(new[] { Path.Combine(dir, "pack.zip") });
                    for (int i = 0; i < 400 && contr.Application.Documents.Count < 2; i++)
                        Pump(25);
                    Assert.Equal(new[] { "notes", "picture" }, contr.Application.Documents.Select(d => d.Name).OrderBy(n => n));

                    // Opened from the web, at an address with a port and a query.
                    var tcp = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                    tcp.Start();
                    string address = "http://127.0.0.1:" + ((System.Net.IPEndPoint)tcp.LocalEndpoint).Port + "/";
                    tcp.Stop();
                    byte[] zip = File.ReadAllBytes(Path.Combine(dir, "pack.zip"));
                    using (var http = new System.Net.HttpListener())
                    {
                        http.Prefixes.Add(address);
                        http.Start();
                        // The first request is awaited asynchronously, so the loop can keep
                        // pumping while the download starts.
                        IAsyncResult request = http.BeginGetContext(null, null);
                        contr.Loaders[ContentType.Uris].Load(new[] { new Uri(address + "pack.zip?v=1") }, false, false, null);
                        for (int i = 0; i < 400 && contr.Application.Documents.Count < 4; i++)
                        {
                            // Each completed request is answered with the zip's bytes, then the
                            // listener waits for the next one, until four documents exist.
                            if (request.IsCompleted)
                            {
                                System.Net.HttpListenerResponse response = http.EndGetContext(request).Response;
                                response.OutputStream.Write(zip, 0, zip.Length);
                                response.Close();
                                request = http.BeginGetContext(null, null);
                            }
                            Pump(25);
                        }
                    }
                    // The download adds a second notes and a second picture document to the first
                    // two.
                    Assert.Equal(new[] { "notes", "notes", "picture", "picture" }, contr.Application.Documents.Select(d => d.Name).OrderBy(n => n));

                    // As the archive loader hands on an unpacked .chm: every file's pages in one document.
                    File.Delete(Path.Combine(dir, "pack.zip"));
                    // The folder now holds only the PNG and the text file, and the loader call
                    // passes true.
                    contr.Loaders[ContentType.Directory].Load(dir, true);
                    for (int i = 0; i < 400 && contr.Application.Documents.Count < 5; i++)
                        Pump(25);
                    // The single document, named after the folder, holds one page per file: 2.
                    Assert.Equal(2, ((DrawDoc)contr.Application.Documents.Single(d => d.Name == Path.GetFileName(dir))).Pages.Count);
                }
                finally
                {
                    Directory.Delete(dir, true);
                    // Removes a pack folder left in the temp directory, if one exists.
                    if (Directory.Exists(Path.Combine(Path.GetTempPath(), "pack")))
                        Directory.Delete(Path.Combine(Path.GetTempPath(), "pack"), true);
                    // Downloads are named after the host with a _temp.zip ending; each one and the
                    // folder named like it without the extension are deleted.
                    foreach (string download in Directory.GetFiles(Path.GetTempPath(), "127.0.0.1_*_temp.zip"))
                    {
                        File.Delete(download);
                        Directory.Delete(Path.ChangeExtension(download, null), true);
                    }
                    board.Dispose();
                }
            });
        }

        [Fact]
        public void ScanningMakesADocumentOfEachImageTheDeviceGives()
        {
            Run(() =>
            {
                Controller contr = Controller.GetController();
                VirtualBoard board = Start();
                string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
                try
                {
                    // A wide 11x4 image and a tall 4x11 one let the check tell the two apart by
                    // size.
                    using (Bitmap wide = new Bitmap(11, 4))
                        wide.Save(Path.Combine(dir, "a.png"));
                    using (Bitmap tall = new Bitmap(4, 11))
                        tall.Save(Path.Combine(dir, "b.png"));
                    // The scan command is pointed at this folder through the environment variable.
                    Environment.SetEnvironmentVariable("TALSARA_SCAN_FOLDER", dir);
                    Click(Commands.FileOpenWIA);
                    for (int i = 0; i < 400 && contr.Application.Documents.Count < 2; i++)
                        Pump(25);
                    // Each image becomes a document with one page holding one object of the
                    // image's size, in file order a, then b.
                    Assert.Equal(new[] { new SizeF(11, 4), new SizeF(4, 11) }, contr.Application.Documents.Cast<DrawDoc>().Select(d => d.Pages.Single().Objects.Single().Size));
                }
                finally
                {
                    // The variable is cleared even on failure, so no later step scans this folder.
                    Environment.SetEnvironmentVariable("TALSARA_SCAN_FOLDER", null);
                    Directory.Delete(dir, true);
                    board.Dispose();
                }
            });
        }

        // A document that opens only with its password.
        class LockedDoc : Document
        {
            /// <summary>
            /// Records every password tried, in order.
            /// </summary>
            public readonly List<string> Tried = new List<string>();
            /// <summary>
            /// Without a password the document never loads.
            /// </summary>
            public override bool Load() { return false; }
            /// <summary>
            /// Only "secret" gets as far as the base load.
            /// </summary>
            public override bool Load(string password) { Tried.Add(password); return password == "secret" && base.Load(password); }
            public override bool IsEmpty { get { return false; } }
            public override Document Clone() { return this; }
        }

        // A document of PowerPoint's name that its converter does not take.
        class PowerPointDoc : Document
        {
            public override bool IsEmpty { get { return false; } }
            public override Document Clone() { return this; }
        }

        [Fact]
        public void ProtectedFileAsksForThePasswordUntilItOpensOrTheUserCancels()
        {
            Run(() =>
            {
                Start();
                // Answers in order: a wrong password, the right one, then null, which cancels.
                Queue<string> answers = new Queue<string>(new[] { "wrong", "secret", null });
                Timer timer = new Timer { Interval = 50, Enabled = true };
                timer.Tick += (sender, e) =>
                {
                    foreach (PasswordDialog dialog in Application.OpenForms.OfType<PasswordDialog>().ToArray())
                    {
                        // Dequeue throws if more dialogs appear than there are answers.
                        string answer = answers.Dequeue();
                        dialog.Password = answer;
                        // Setting DialogResult closes the modal dialog with OK, or with Cancel
                        // when the answer is null.
                        dialog.DialogResult = answer == null ? DialogResult.Cancel : DialogResult.OK;
                    }
                };
                LockedDoc doc = new LockedDoc();
                // No converter takes this kind of document: it opens, then gives no board.
                Assert.Null(DocConverter.Convert(doc, null));
                Assert.Equal(new[] { "wrong", "secret" }, doc.Tried);
                // A fresh LockedDoc gets the null answer, which cancels the conversion.
                Assert.Null(DocConverter.Convert(new LockedDoc(), null));
                // All three answers were used, so the dialog appeared exactly three times.
                Assert.Empty(answers);
                timer.Stop();
                // The presentation's converter gives no board: the conversion ends.
                Assert.Null(DocConverter.Convert(new PowerPointDoc(), null));
            });
        }

        [Fact]
        public void EachToolDrawsItsShapeAndUndoAndRedoTakeThemBackAndForth()
        {
            Run(() =>
            {
                Controller contr = Controller.GetController();
                VirtualBoard board = Start();
                Click(Commands.FileNew);
                var shapes = new List<Type>();
                // Clicks the tool's command if one is given, draws, then requires the page's
                // object types to equal every shape drawn so far, in order.
                Action<Command, Type, Action> draw = (command, shape, act) =>
                {
                    if (command != null)
                        Click(command);
                    act();
                    shapes.Add(shape);
                    Assert.Equal(shapes, Objects.Select(o => o.GetType()));
                };
                draw(Commands.ToolsPen, typeof(DrawLines), () => Drag(10, 10, 30, 40, 60, 20));
                draw(Commands.ToolsHighlighter, typeof(DrawLines), () => Drag(10, 50, 80, 50));
                draw(Commands.ToolsLine, typeof(DrawLine), () => Drag(5, 5, 100, 60));
                draw(Commands.ToolsRectangle, typeof(DrawRectangle), () => Drag(120, 10, 200, 60));
                draw(Commands.ToolsEllipse, typeof(DrawEllipse), () => Drag(120, 80, 200, 140));
                draw(Commands.ToolsLines, typeof(DrawLines), () => Clicks(10, 150, 60, 170, 30, 200));
                draw(Commands.ToolsCurve, typeof(DrawCurve), () => Clicks(80, 150, 120, 200, 160, 160));
                draw(Commands.ToolsBezier, typeof(DrawBezier), () => Clicks(200, 150, 220, 200, 260, 160, 300, 220));
                // The eraser adds a DrawEraser object of its own instead of removing anything.
                draw(Commands.ToolsEraser, typeof(DrawEraser), () => Drag(20, 20, 40, 30));
                draw(Commands.ToolsText, typeof(DrawString), () =>
                {
                    Drag(220, 10, 300, 40);
                    // The text tool puts an edit control in the DrawBox; its text is taken when
                    // another tool is picked.
                    Box.Controls[0].Text = "Hello";
                    Click(Commands.ToolsPointer);
                });
                Assert.Equal("Hello", ((DrawString)Objects.Last()).String);
                // In a scrolled view the text box opens under the mouse, and the text lands where it was dragged.
                // (the box scrolls once it has a window and is laid out, as when shown)
                Assert.NotEqual(IntPtr.Zero, Box.Handle);
                Box.PerformLayout();
                Box.AutoScrollPosition = new Point(0, 50);
                // Setting AutoScrollPosition to (0,50) reads back as (0,-50), as WinForms reports
                // the scroll offset negated.
                Assert.Equal(new Point(0, -50), Box.AutoScrollPosition);
                draw(Commands.ToolsText, typeof(DrawString), () =>
                {
                    Drag(220, 60, 300, 90);
                    // The edit box sits at the mouse point in client coordinates.
                    Assert.Equal(new Point(220, 60), Box.Controls[0].Location);
                    Box.Controls[0].Text = "World";
                    Click(Commands.ToolsPointer);
                });
                // The text lands at y = 60 + 50 = 110 on the page, the drag point plus the scroll.
                Assert.Equal(new PointF(220, 110), Objects.Last().Location);
                Box.AutoScrollPosition = Point.Empty;
                // The picture tool puts the chosen picture in the dragged box.
                contr.Options.GUIOptions.ToolMode = ToolMode.Picture;
                // The private ToolPicture property is set by reflection to the picture the tool
                // will place.
                typeof(VirtualBoard).GetProperty("ToolPicture", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(board, new Bitmap(8, 8));
                draw(null, typeof(DrawImage), () =>
                {
                    // No command picks the picture tool, so UpdateToolMode is invoked to apply the
                    // mode set above.
                    typeof(VirtualBoard).GetMethod("UpdateToolMode", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(board, null);
                    Drag(240, 100, 280, 140);
                });
                // The drag from (240,100) to (280,140) gives a 40x40 box.
                Assert.Equal(new RectangleF(240, 100, 40, 40), Objects.Last().Bounds);

                // Undone one by one, then all redone.
                int count = Objects.Length;
                for (int i = count; i > 0; i--)
                {
                    // Each undo removes exactly one object, and undo stays enabled until all are
                    // gone.
                    Assert.True(Commands.EditUndo.Enabled);
                    Click(Commands.EditUndo);
                    Assert.Equal(i - 1, Objects.Length);
                }
                for (int i = 0; i < count; i++)
                    Click(Commands.EditRedo);
                Assert.Equal(count, Objects.Length);

                Click(Commands.ToolsEraseAll);
                Assert.Empty(Objects);
                // Erasing everything is one undo step, so a single undo brings all objects back.
                Click(Commands.EditUndo);
                Assert.Equal(count, Objects.Length);

                Click(Commands.ToolsZoomIn);
                // With the zoom-in tool, a single click at (50,50) zooms in.
                Drag(50, 50);
                Assert.True(Active.ViewScale > 1);
                board.Dispose();
            });
        }

        [Fact]
        public void PointerSelectsMovesAndEditsAndObjectCommandsAreUndone()
        {
            Run(() =>
            {
                VirtualBoard board = Start();
                Click(Commands.FileNew);
                Click(Commands.ToolsRectangle);
                Drag(20, 20, 100, 60);
                Click(Commands.ToolsText);
                Drag(150, 20, 250, 50);
                Box.Controls[0].Text = "one";
                Click(Commands.ToolsPointer);
                DrawObject rectangle = Objects[0], text = Objects[1];

                // A click on its edge selects the rectangle, a drag moves it.
                Drag(20, 40);
                Assert.Same(rectangle, Active.ActivePage.SelectedObjects.Single());
                Drag(20, 40, 40, 70);
                // A drag of (20,30) moves its location from (20,20) to (40,50).
                Assert.Equal(new PointF(40, 50), rectangle.Location);
                // A Ctrl-drag of the selected rectangle is undone by its own move (Ctrl held as Mono's X keyboard tells it).
                Type x11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
                // Reads the internal key state table of the Windows Forms X11 backend, where
                // setting the high bit 0x80 marks Ctrl as down.
                object keyboard = x11.GetField("Keyboard", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                byte[] keys = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keyboard);
                keys[(int)Keys.ControlKey] = 0x80;
                // This Ctrl-drag moves the rectangle 10 down, to (40,60).
                Drag(40, 70, 40, 80);
                keys[(int)Keys.ControlKey] = 0;
                Assert.Equal(new PointF(40, 60), rectangle.Location);
                Click(Commands.EditUndo);
                Assert.Equal(new PointF(40, 50), rectangle.Location);
                // Moves the mouse away with no button down, so later commands are not affected by
                // the pointer over the rectangle.
                Send(Box, "MouseMove", new MouseEventArgs(MouseButtons.None, 0, 300, 200, 0));

                Click(Commands.ToolsObjectsSelectAll);
                Assert.Equal(2, Active.ActivePage.SelectedObjects.Count);
                Click(Commands.ToolsObjectsRotateRight);
                // Rotate right turns each selected shape by 90°.
                Assert.Equal(90, rectangle.Rotation);
                Click(Commands.ToolsObjectsSelectAll);
                Click(Commands.ToolsObjectsToBack);
                // Both at the back keep their order.
                Assert.Equal(new[] { rectangle, text }, Objects);
                Click(Commands.ToolsObjectsSelectAll);
                Click(Commands.ToolsObjectsDelete);
                Assert.Empty(Objects);
                // Four undos take back the delete, the move to the back, the rotation and the
                // first drag, so the rectangle returns to (20,20) unrotated.
                for (int i = 0; i < 4; i++)
                    Click(Commands.EditUndo);
                Assert.Equal(new[] { rectangle, text }, Objects);
                Assert.Equal(new PointF(20, 20), rectangle.Location);
                Assert.Equal(0, rectangle.Rotation);

                // A double-click edits the text in a box over it, also in a scrolled view; its undo turns back that text, not the first shape.
                Assert.NotEqual(IntPtr.Zero, Box.Handle);
                Box.PerformLayout();
                Box.AutoScrollPosition = new Point(0, 10);
                // Scans a 100x30 grid from (150,20), row by row, for the first point where
                // GetObject returns the text.
                Point glyph = Enumerable.Range(0, 3000).Select(i => new Point(150 + i % 100, 20 + i / 100)).First(p => Active.ActivePage.GetObject(p, 0) == text);
                // The view is scrolled by 10, so the client point is 10 above the page point.
                Send(Box, "MouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, glyph.X, glyph.Y - 10, 0));
                // The edit box is expected 10 left of and 20 above the text's location.
                Assert.Equal(new Point((int)text.Location.X - 10, (int)text.Location.Y - 20), Box.Controls[0].Location);
                Box.Controls[0].Text = "two";
                // Picking another tool ends the edit and takes the new text.
                Click(Commands.ToolsPen);
                Assert.Equal("two", ((DrawString)text).String);
                Click(Commands.EditUndo);
                Assert.Equal("one", ((DrawString)text).String);

                // Shapes brought to the front or sent to the back keep their order among themselves, and the undo puts each back.
                Click(Commands.ToolsLine);
                Drag(10, 90, 60, 95);
                DrawObject line = Objects[2];
                Click(Commands.ToolsPointer);
                Active.ActivePage.SelectedObjects.AddRange(new[] { rectangle, line });
                Click(Commands.ToolsObjectsToFront);
                // Both selected shapes move to the front and keep their order, rectangle before
                // line.
                Assert.Equal(new[] { text, rectangle, line }, Objects);
                Click(Commands.EditUndo);
                Assert.Equal(new[] { rectangle, text, line }, Objects);
                Active.ActivePage.SelectedObjects.AddRange(new[] { text, line });
                Click(Commands.ToolsObjectsToBack);
                // Text and line go to the back in their own order, leaving the rectangle in front.
                Assert.Equal(new[] { text, line, rectangle }, Objects);
                Click(Commands.EditUndo);
                Assert.Equal(new[] { rectangle, text, line }, Objects);
                board.Dispose();
            });
        }

        [Fact]
        public void CopiedObjectsAndRegionsArePastedAndThePasteIsUndone()
        {
            Run(() =>
            {
                VirtualBoard board = Start();
                Click(Commands.FileNew);
                Click(Commands.ToolsEllipse);
                Drag(20, 20, 100, 60);
                Click(Commands.ToolsPointer);
                Click(Commands.ToolsObjectsSelectAll);
                Click(Commands.EditCopy);
                Click(Commands.EditPaste);
                // Pasting the copied ellipse adds a second object.
                Assert.Equal(2, Objects.Length);
                Click(Commands.EditUndo);
                Assert.Single(Objects);

                // The region tool copies the dragged 100x60 area, from (10,10) to (110,70), as an
                // image.
                Click(Commands.ToolsRegion);
                Drag(10, 10, 110, 70);
                Click(Commands.EditCopy);
                Click(Commands.EditPaste);
                Assert.Equal(new SizeF(100, 60), Assert.IsType<DrawImage>(Objects.Last()).Size);
                Click(Commands.EditUndo);
                Assert.Single(Objects);

                // There is no assertion here; the error check that runs after the step requires
                // that cut and undo raise no error report.
                Click(Commands.EditCut);
                Click(Commands.EditUndo);
                board.Dispose();
            });
        }

        [Fact]
        public void SavedBoardOpensAgainWithItsShapesAndSaveAllSavesEachChangedDocument()
        {
            Run(() =>
            {
                Controller contr = Controller.GetController();
                VirtualBoard board = Start();
                string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
                try
                {
                    string[] paths = { Path.Combine(dir, "a.svbd"), Path.Combine(dir, "b.svbd") };
                    // The rectangle tool stays picked across the new documents.
                    Click(Commands.ToolsRectangle);
                    foreach (string path in paths)
                    {
                        Click(Commands.FileNew);
                        Drag(20, 20, 100, 60);
                        // Setting Path directly lets a save write without asking for a file name.
                        Active.Path = path;
                    }
                    Click(Commands.FileSave);
                    // FileSave saves only the active document, the second one.
                    Assert.True(File.Exists(paths[1]) && !File.Exists(paths[0]));
                    Click(Commands.FileSaveAll);
                    // Save all writes the first document too and leaves no document marked
                    // modified.
                    Assert.True(File.Exists(paths[0]) && !contr.Application.Documents.Any(d => d.Modified));

                    Click(Commands.FileCloseAll);
                    contr.Loaders[ContentType.Files].Load(new[] { paths[0] });
                    for (int i = 0; i < 400 && contr.Application.Documents.Count == 0; i++)
                        Pump(25);
                    // The reopened board holds the rectangle drawn from (20,20) to (100,60):
                    // bounds 20,20 with size 80x40.
                    Assert.Equal(new RectangleF(20, 20, 80, 40), ((DrawDoc)contr.Application.Documents.Single()).Pages[0].Objects.Single().Bounds);
                }
                finally
                {
                    Directory.Delete(dir, true);
                    board.Dispose();
                }
            });
        }

        [Fact]
        public void PaintPanelSetsTheNextShapeOrChangesTheSelectedOneAndZooms()
        {
            Run(() =>
            {
                Controller contr = Controller.GetController();
                VirtualBoard board = Start();
                Click(Commands.FileNew);
                Click(Commands.ToolsLine);
                // With nothing selected, the panel sets the pen of the next shape.
                Field<NumericUpDown>(board, "widthUpDown").Value = 5;
                Field<DashStyleComboBox>(board, "dashStyleCombo").SelectedItem = System.Drawing.Drawing2D.DashStyle.Dash;
                Drag(10, 10, 100, 60);
                DrawObject line = Objects.Single();
                Assert.Equal(5, line.Pen.Width);
                Assert.Equal(System.Drawing.Drawing2D.DashStyle.Dash, line.Pen.DashStyle);
                Field<NumericUpDown>(board, "widthUpDown").Value = 2;
                // The second line is drawn with width 2.
                Drag(10, 80, 100, 120);

                Click(Commands.ToolsPointer);
                Click(Commands.ToolsObjectsSelectAll);
                Field<CheckBox>(board, "fillCheckBox").Checked = true;
                // With both shapes selected, the fill box changes them but not the default fill
                // option.
                Assert.True(line.Filled);
                Assert.False(contr.Options.DrawOptions.IsFillFigure);
                Click(Commands.EditUndo);
                Assert.False(line.Filled);
                // A width set on both lines is undone to each one's own.
                Field<NumericUpDown>(board, "widthUpDown").Value = 8;
                // Setting the width on both lines is one undo step, which restores each line's own
                // width, 5 and 2.
                Assert.Equal(new[] { 8f, 8f }, Objects.Select(o => o.Pen.Width));
                Click(Commands.EditUndo);
                Assert.Equal(new[] { 5f, 2f }, Objects.Select(o => o.Pen.Width));

                // The dash list draws an entry on its background, the highlighted one in the highlight colour.
                using (Bitmap bitmap = new Bitmap(40, 10))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    DashStyleComboBox combo = Field<DashStyleComboBox>(board, "dashStyleCombo");
                    // Draws entry 1 in the selected state onto the bitmap through the protected
                    // OnDrawItem.
                    typeof(ComboBox).GetMethod("OnDrawItem", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(combo,
                        new object[] { new DrawItemEventArgs(g, combo.Font, new Rectangle(0, 0, 40, 10), 1, DrawItemState.Selected) });
                    Assert.Equal(SystemColors.Highlight.ToArgb(), bitmap.GetPixel(1, 1).ToArgb());
                }

                Field<TrackBar>(board, "zoomTrackBar").Value = 200;
                // A slider value of 200 gives a scale of 2.
                Assert.Equal(2, Active.ViewScale);
                board.Dispose();
            });
        }

        [Fact]
        public void SlideResizeKeepsTheProportionsWithinTheFieldsOfItsDialog()
        {
            Run(() =>
            {
                Controller contr = Controller.GetController();
                VirtualBoard board = Start();
                // A 50x5 slide has a width-to-height ratio of 10:1, which the dialog keeps.
                contr.Options.SlideOptions.BlankSlideSize = new Size(50, 5);
                Click(Commands.FileNew);
                // Each answer sets the dialog's width, height and unit fields as a user would and says what they then hold.
                var answers = new Queue<Func<NumericUpDown, NumericUpDown, ComboBox, string>>(new Func<NumericUpDown, NumericUpDown, ComboBox, string>[]
                {
                    (width, height, unit) =>
                    {
                        // Width 4 gives a height of 0.4, kept at 1. Height 2500 would give a width
                        // of 25000, kept at 10000. Width 200 gives a height of 20.
                        width.Value = 4;
                        string small = width.Value + "x" + height.Value;
                        height.Value = 2500;
                        string big = width.Value + "x" + height.Value;
                        width.Value = 200;
                        return small + " " + big + " " + width.Value + "x" + height.Value;
                    },
                    (width, height, unit) =>
                    {
                        // The page is now 200 wide, so 1 px is 0.5 %, shown as 1 once the unit
                        // switches to percent.
                        width.Value = 1;
                        unit.SelectedIndex = 1;
                        return width.Value + "%";
                    },
                });
                var seen = new List<string>();
                Timer timer = new Timer { Interval = 50, Enabled = true };
                timer.Tick += (sender, e) =>
                {
                    foreach (SizeForm form in Application.OpenForms.OfType<SizeForm>().ToArray())
                    {
                        Func<string, Control> field = name => (Control)typeof(SizeForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                        seen.Add(answers.Dequeue()((NumericUpDown)field("widthNumDown"), (NumericUpDown)field("heightNumDown"), (ComboBox)field("unitComboBox")));
                        // The first answer confirms with OK; the second cancels, because the queue
                        // is empty by then.
                        form.DialogResult = answers.Count > 0 ? DialogResult.OK : DialogResult.Cancel;
                    }
                };
                // A page narrower than 100 pixels opens the dialog; a computed side stays within 1..10000.
                Click(Commands.SlideResize);
                Assert.Equal(new SizeF(200, 20), Active.ActivePage.Size);
                // Less than one percent of the width is shown as 1 %.
                Click(Commands.SlideResize);
                timer.Stop();
                // Each string records what the fields held, in the order the two dialogs were
                // answered.
                Assert.Equal(new[] { "4x1 10000x2500 200x20", "1%" }, seen);
                board.Dispose();
            });
        }
    }
}
