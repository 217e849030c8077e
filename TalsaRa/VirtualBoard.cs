/*
 * Main form of the virtual board. The constructor runs Init, which builds dialogs, strips, the
 * paint panel, menu, controls, slide show, timers, events and controller in a fixed order. Static
 * helpers save and close documents, asking the user about unsaved changes. InsertObject and
 * ReplaceObject gather new pages from a blank page, files, a web address, a full-screen snapshot
 * or a dragged screen region; loads run on a ThreadWorker while timer animates the status bar, and
 * EndLoad hands the loaded pages to the static overloads, which change the pages and log each
 * change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using DrawLib;
using DocOrg;
using Timer = System.Windows.Forms.Timer;
using System.Media;
using ConfigOrg;
using ToolkitLib;
using WeifenLuo.WinFormsUI.Docking;

namespace TalsaRa
{
    /// <summary>
    /// Represents form of virtual board.
    /// </summary>
    public sealed partial class VirtualBoard : Form
    {
        #region declarations

        readonly Timer helpTimer = new Timer();
        readonly Timer cursorTimer = new Timer();

        /// <summary>
        /// Corners of the region dragged on the capture overlay, in screen coordinates, kept so
        /// that top-left is never right of or below bottom-right; the overlay's mouse handlers
        /// write them and the capture handlers read them.
        /// </summary>
        Point currentTopLeft = Point.Empty;
        Point currentBottomRight = Point.Empty;

        MenuStrip menuStrip;
        ToolStrip toolStrip;
        ToolStripComboBox pathComboBox;
        StatusStrip statusStrip;
        ToolStripStatusLabel statusModeLabel;
        ToolStripStatusLabel statusNumberLabel;
        ToolStripProgressBar statusProgressBar;
        Timer timer;

        DockPanel dockPanel;
        ThumbnailToolWindow explorerWindow;
        ThumbnailToolWindow thumbWindow;
        PaintToolWindow paintWindow;
        NetTreeView docTreeView;
        ThumbnailPanel thumbPanel;
        DrawBox picBoxSlidePreview;

        ToolStrip paintToolStrip;
        Button slideColorButton;
        Button colorButton;
        Button fontButton;
        NumericUpDown widthUpDown;
        DashStyleComboBox dashStyleCombo;
        CheckBox fillCheckBox;
        TrackBar widthTrackBar;
        TrackBar zoomTrackBar;
        ToolStripLabel toolZoomLabel;
        ToolStripControlHost toolSlideColorButton;
        ToolStripControlHost toolColorButton;
        ToolStripControlHost toolFontButton;
        ToolStripControlHost toolNumUpDown;
        ToolStripControlHost toolDashStyleCombo;
        ToolStripControlHost toolCheckBox;
        ToolStripControlHost toolTrackBar;
        ToolStripControlHost toolZoomTrackBar;

        OpenFileDialog openFileDialog;
        /// <summary>
        /// Static so that the static SaveDocAs can use it; the one dialog is shared by every
        /// instance.
        /// </summary>
        static SaveFileDialog saveFileDialog;
        FolderBrowserDialog folderDialog;
        ColorDialog colorDialog;
        FontDialog fontDialog;
        PrintDialog printDialog;
        PageSetupDialog pageSetupDialog;
        PrintPreviewDialog printPreviewDialog;

        SlideShowPlayer slideShowPlayer;
        DrawBox slideShowImageBox;
        Panel slideButtonsPanel;
        Timer slideShowTimer;
        FormWindowState slideShowWindowState;

        bool isMouseDown;
        /// <summary>
        /// True only while CloseDoc makes a closing document active before its save prompt.
        /// </summary>
        static bool isClosingDoc;
        bool isNotOwner;
        ToolMode curToolMode;
        /// <summary>
        /// True only while the tree's SelectedNodeChanged handler is writing the selection into the
        /// model.
        /// </summary>
        bool fromTree;
        bool isDockPanelVisible;
        /// <summary>
        /// These flags are true only while the matching Update method sets its control from code.
        /// </summary>
        bool isZoomChanged;
        bool isUpdateWidth;
        bool isUpdateFilled;
        bool isUpdateDashStyle;
        bool isValueChanged;
        /// <summary>
        /// Pages gathered by the tree's ItemDrag for DragDrop; null means whole documents are being
        /// dragged.
        /// </summary>
        List<DrawPage> dragPages;

        #endregion

        #region constructor

        /// <summary>
        /// Creates new instance of <see cref="VirtualBoard"/>.
        /// </summary>
        public VirtualBoard()
        {
            // An exception from Init is passed to a new DalvetoException instead of escaping, so
            // construction finishes even when Init stops part way through.
            try
            {
                Init();
            }
            catch (Exception exc)
            {
                new DalvetoException(exc);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The controller's channel starts only after the base Load processing, including any
            // Load handlers, has run.
            Controller.GetController().StartChannel();
        }

        #endregion

        #region IStandardForm implementation methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        void Init()
        {
            Text = "Virtual Board";

            AutoScroll = false;
            FormBorderStyle = FormBorderStyle.Sizable;
            AllowDrop = true;
            KeyPreview = true;
            IsMdiContainer = true;

            Icon = Toolkit.GetIconResource($"{ProgramInfo.AssemblyName}.Resources.VBoard.ico");

            // Init calls follow a fixed order; AddControls reads dockPanel and the three strip
            // fields, so it must run after the calls that assign them.
            InitDialogs();

            InitToolStrip();
            InitPaintPanel();
            InitStatusStrip();
            InitMenu();

            InitControls();
            AddControls();

            InitSlideShow();

            InitTimer();
            InitStartView();
            InitEvents();

            InitController();
        }

        /// <summary>
        /// Every public static field of Commands is read by reflection; each Command shows its
        /// description in the status label while its drop-down is open and "Ready" once it closes.
        /// </summary>
        void InitCommandsEvents()
        {
            Type commands = typeof(Commands);
            foreach (FieldInfo fieldInfo in commands.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField))
            {
                try
                {
                    // A field that is not a Command fails this cast, and a null one fails at the
                    // event subscription; the catch skips both cases.
                    Command command = (Command)fieldInfo.GetValue(null);
                    // command is declared inside the loop, so each handler uses its own command
                    // rather than the last one.
                    command.DropDownOpening += (sender, e) => statusModeLabel.Text = command.Description;
                    command.DropDownClosed += (sender, e) => statusModeLabel.Text = "Ready";
                }
                catch
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// The bar climbs by Step and wraps to 0 once it has reached Maximum; with Maximum 100 and
        /// Step 10 it goes 90, 100, 0.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (statusProgressBar != null && !statusProgressBar.IsDisposed)
                statusProgressBar.Value = statusProgressBar.Value >= statusProgressBar.Maximum ? 0 : statusProgressBar.Value + statusProgressBar.Step;
        }

        /// <summary>
        /// Every registered loader gets handlers that run on the UI thread through InvokeIfNeeded,
        /// because loaders may raise their events from another thread.
        /// </summary>
        public void InitLoaders()
        {
            var controller = Controller.GetController();
            foreach (var loader in controller.Loaders.Values)
            {
                loader.BeginLoad += (sender, e) =>
                    ControlToolkit.InvokeIfNeeded(this, () =>
                    {
                        // Tick is attached on each begin and detached on each end, so begins and
                        // ends must pair up for the bar to advance one step per tick.
                        timer.Tick += timer_Tick;
                        timer.Start();

                        statusProgressBar.Visible = true;
                        statusModeLabel.Text = "Open documents...";
                    });

                loader.EndLoad += (sender, e) =>
                    ControlToolkit.InvokeIfNeeded(this, () =>
                    {
                        statusModeLabel.Text = "Ready";
                        timer.Stop();
                        statusProgressBar.Visible = false;
                        timer.Tick -= timer_Tick;
                    });
            }
        }

        /// <summary>
        /// Releases the capture used by a load, then resets the status bar to its idle state; the
        /// null check skips the UI part when the status bar was never created.
        /// </summary>
        void EndLoad(HtmlCapture capture)
        {
            if (capture != null)
                capture.Dispose();

            if (statusProgressBar != null)
            {
                statusModeLabel.Text = "Ready";
                timer.Stop();
                statusProgressBar.Visible = false;
                timer.Tick -= timer_Tick;
            }
        }

        /// <summary>
        /// An unmodified document counts as saved. A modified one with a path is saved in place,
        /// and one without a path goes to Save As, whose false result means the user cancelled.
        /// </summary>
        static bool SaveDoc(Document doc)
        {
            if (doc.Modified)
            {
                if (!string.IsNullOrEmpty(doc.Path))
                {
                    doc.Save();
                }
                else
                    return SaveDocAs(doc);
            }
            return true;
        }

        /// <summary>
        /// The dialog opens with the document name as the file name. Each IDocSaver type from every
        /// plugin is tried in turn until one reports success, and only when none does is the
        /// document saved directly to the chosen file.
        /// </summary>
        static bool SaveDocAs(Document doc)
        {
            saveFileDialog.FileName = doc.Name;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                var c = Controller.GetController();
                bool isSaved = false;

                foreach (var plugin in c.Plugins[typeof(IDocSaver).ToString()])
                {
                    foreach (var type in plugin.GetTypes(false))
                    {
                        var s = plugin.CreateInstance(type, null) as IDocSaver;
                        isSaved = s.Save(doc, saveFileDialog.FileName, 96, 96);
                        if (isSaved)
                            break;
                    }
                    if (isSaved)
                        break;
                }

                if (!isSaved)
                    doc.Save(saveFileDialog.FileName);

                // A path that does not end in ".svbd", compared case-sensitively, is cleared, so
                // the next SaveDoc on this document goes back through the Save As dialog.
                if (!doc.Path.EndsWith(".svbd"))
                    doc.Path = null;

                // true means the user confirmed the dialog; a false result from a saver is not
                // passed back.
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns false when the document stays open: a foreign document whose ForeignDocs entry
        /// is false, a failed or cancelled save, or Cancel when isCanselButton allowed it. A
        /// foreign document with no ForeignDocs entry can still be closed.
        /// </summary>
        public static bool CloseDoc(Document doc, bool isCheckOwner, bool isCanselButton)
        {
            var c = Controller.GetController();

            if (isCheckOwner)
            {
                if (!doc.Owner.Equals(c.Owner))
                {
                    if (c.ForeignDocs.ContainsKey(doc.ID) && !c.ForeignDocs[doc.ID])
                        return false;
                }
            }

            // Only a loaded, modified document triggers the question; any other document is
            // removed with no prompt.
            if (doc.IsLoaded)
            {
                if (doc.Modified)
                {
                    // The document is made active so the user sees it while being asked;
                    // isClosingDoc marks that activation.
                    isClosingDoc = true;
                    c.Application.ActiveDocument = doc;
                    isClosingDoc = false;
                    // Cancel is offered only when isCanselButton is true; with Yes/No alone the
                    // user cannot stop the close.
                    var answer = MessageBox.Show($"{LocaleOptions.GetLocaleString("WORDS", "Save changes to the document")} \"{doc.Name}\"?", LocaleOptions.GetLocaleString("WORDS", "Message"), isCanselButton ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    switch (answer)
                    {
                        case DialogResult.Yes:
                            {
                                if (!SaveDoc(doc))
                                    return false;
                                break;
                            }
                        case DialogResult.No:
                            break;
                        case DialogResult.Cancel:
                            return false;
                    }
                }
            }
            // Reached after Yes with a successful save, after No, and for documents that needed no
            // prompt.
            c.Application.Documents.Remove(doc);
            return true;
        }

        static bool CloseDoc(CloseType closeType, bool isCheckOwner)
        {
            var c = Controller.GetController();
            // The documents are gathered into a separate list first, because CloseDoc removes each
            // one from Documents, and removing while enumerating that collection would change it
            // mid-loop.
            List<Document> documents = new List<Document>();
            switch (closeType)
            {
                case CloseType.Close:
                    documents.Add(c.Application.ActiveDocument);
                    break;
                case CloseType.CloseAll:
                    foreach (Document doc in c.Application.Documents)
                        documents.Add(doc);
                    break;
                case CloseType.CloseAllButThis:
                    for (int i = 0; i < c.Application.Documents.Count; i++)
                    {
                        if (i != c.Application.ActiveDocIndex)
                            documents.Add(c.Application.Documents[i]);
                    }
                    break;
            }
            bool res = true;
            // A refused document makes the result false but does not stop the remaining ones from
            // being closed.
            foreach (Document document in documents)
            {
                if (!CloseDoc(document, isCheckOwner, true))
                    res = false;
            }
            // After CloseAllButThis the first document is made active again.
            if (closeType == CloseType.CloseAllButThis)
                c.Application.ActiveDocIndex = 0;
            return res;
        }

        #region ScreenSnapshot
        /// <summary>
        /// Builds a maximized, borderless overlay at 30% opacity with a cross cursor; the caller
        /// decides what a double-click does.
        /// </summary>
        Form CreateSnapshotForm()
        {
            var snapshotForm = new Form();
            snapshotForm.BackColor = Color.FromArgb(255, 255, 192);
            snapshotForm.ClientSize = new Size(518, 416);
            snapshotForm.ControlBox = false;
            snapshotForm.ShowInTaskbar = false;
            snapshotForm.ShowIcon = true;
            snapshotForm.Icon = Icon;
            snapshotForm.Cursor = Cursors.Cross;
            snapshotForm.FormBorderStyle = FormBorderStyle.None;
            snapshotForm.Opacity = 0.3;
            snapshotForm.Text = LocaleOptions.GetLocaleString("WORDS", "Screen snapshot");
            // Pixels painted exactly white are shown fully transparent.
            snapshotForm.TransparencyKey = Color.White;
            snapshotForm.WindowState = FormWindowState.Maximized;
            // Escape closes the overlay and repaints the board behind it.
            snapshotForm.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                {
                    (sender as Form).Close();
                    Refresh();
                }
            };
            return snapshotForm;
        }
        #endregion

        #region ScreenCapture
        /// <summary>
        /// Builds the same kind of overlay as the snapshot form but lets the user drag a rectangle;
        /// the caller's MouseUp handler reads the result from currentTopLeft and
        /// currentBottomRight.
        /// </summary>
        Form CreateCaptureForm()
        {
            var captureForm = new Form();
            captureForm.BackColor = Color.FromArgb(255, 255, 192);
            captureForm.ClientSize = new Size(518, 416);
            captureForm.ControlBox = false;
            captureForm.ShowInTaskbar = false;
            captureForm.ShowIcon = true;
            captureForm.Icon = Icon;
            captureForm.Cursor = Cursors.Cross;
            captureForm.FormBorderStyle = FormBorderStyle.None;
            captureForm.Opacity = 0.3;
            captureForm.Text = LocaleOptions.GetLocaleString("WORDS", "Screen capture");
            captureForm.TransparencyKey = Color.White;
            captureForm.WindowState = FormWindowState.Maximized;
            var myPen = new Pen(Color.Blue, 1);
            // The eraser pen has the overlay's back color, so drawing the old rectangle with it
            // hides the previous outline.
            var eraserPen = new Pen(Color.FromArgb(255, 255, 192), 1);
            Point clickPoint = Point.Empty;
            // Each press clears earlier outlines and records the start point in screen coordinates
            // from MousePosition.
            captureForm.MouseDown += (sender, e) =>
            {
                using (var g = captureForm.CreateGraphics())
                {
                    g.Clear(Color.FromArgb(255, 255, 192));
                    isMouseDown = true;
                    clickPoint = new Point(Control.MousePosition.X, Control.MousePosition.Y);
                }
            };
            captureForm.MouseMove += (sender, e) =>
            {
                if (isMouseDown)
                {
                    using (var g = captureForm.CreateGraphics())
                    {
                        // The outline is drawn with screen coordinates on the overlay's own
                        // surface, which line up only when the overlay's client area starts at the
                        // screen origin.
                        g.DrawRectangle(eraserPen, currentTopLeft.X, currentTopLeft.Y, currentBottomRight.X - currentTopLeft.X, currentBottomRight.Y - currentTopLeft.Y);
                        // Each axis is sorted separately, so any drag direction gives a proper
                        // rectangle: start (300,200) with the cursor at (100,250) gives top-left
                        // (100,200) and bottom-right (300,250), a 200 by 50 region.
                        if (Cursor.Position.X < clickPoint.X)
                        {
                            currentTopLeft.X = Cursor.Position.X;
                            currentBottomRight.X = clickPoint.X;
                        }
                        else
                        {
                            currentTopLeft.X = clickPoint.X;
                            currentBottomRight.X = Cursor.Position.X;
                        }

                        if (Cursor.Position.Y < clickPoint.Y)
                        {
                            currentTopLeft.Y = Cursor.Position.Y;
                            currentBottomRight.Y = clickPoint.Y;
                        }
                        else
                        {
                            currentTopLeft.Y = clickPoint.Y;
                            currentBottomRight.Y = Cursor.Position.Y;
                        }
                        g.DrawRectangle(myPen, currentTopLeft.X, currentTopLeft.Y, currentBottomRight.X - currentTopLeft.X, currentBottomRight.Y - currentTopLeft.Y);
                    }
                }
            };
            captureForm.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                {
                    (sender as Form).Close();
                    Refresh();
                }
            };
            return captureForm;
        }
        #endregion
        #endregion

        #region Replace Object

        /// <summary>
        /// Collects replacement pages from the chosen source and passes them, with the document
        /// that was active when the command began, to the static ReplaceObject. Blank pages are
        /// replaced at once; file and web loads finish later through EndLoad; snapshots and
        /// captures finish in the overlay handlers.
        /// </summary>
        void ReplaceObject(LocationType locationType, ObjectType objectType)
        {
            var c = Controller.GetController();
            var curDoc = c.Application.ActiveDocument as DrawDoc;

            // This list is captured by the overlay handlers below and filled only when the user
            // completes a snapshot or capture.
            var replaceObjects = new List<DrawPage>();

            switch (objectType)
            {
                case ObjectType.Blank:
                    replaceObjects.Add(new DrawPage(c.Options.SlideOptions.BlankSlideSize, c.Options.SlideOptions.SlideBackColor));
                    ReplaceObject(curDoc, locationType, replaceObjects.ToArray());
                    break;
                case ObjectType.Existing:

                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        // Tick is attached here and detached again in EndLoad(capture), which
                        // keeps the subscriptions paired.
                        timer.Tick += timer_Tick;
                        timer.Start();

                        statusProgressBar.Visible = true;
                        statusModeLabel.Text = "Open documents...";

                        var capture = new HtmlCapture(1);

                        var tw = new ThreadWorker("Open");
                        // DoWork runs off the UI thread and gets the chosen file names through
                        // Argument.
                        tw.DoWork += (sender1, e1) =>
                        {
                            e1.Result = new FileLoadProvider(e1.Argument as string[], capture).Load();
                        };
                        // The capture is released first, then the loaded pages are applied to
                        // curDoc, which was fixed before the load began.
                        tw.RunWorkerCompleted += (sender1, e1) =>
                        {
                            EndLoad(capture);

                            EndLoad(e1, curDoc, locationType, ReplaceObject);
                        };

                        tw.RunWorkerAsync(openFileDialog.FileNames);
                    }
                    break;

                case ObjectType.Web:

                    using (var dialog = new WebDialog())
                    {
                        // The load starts only when the dialog is confirmed and gives a Uri;
                        // otherwise nothing changes.
                        if (dialog.ShowDialog() == DialogResult.OK && dialog.Uri != null)
                        {
                            timer.Tick += timer_Tick;
                            timer.Start();

                            statusProgressBar.Visible = true;
                            statusModeLabel.Text = "Open documents...";

                            var capture = new HtmlCapture(1);

                            var tw = new ThreadWorker("Open");
                            tw.DoWork += (sender1, e1) =>
                            {
                                e1.Result = new UriLoadProvider(e1.Argument as Uri[], capture).Load();
                            };
                            tw.RunWorkerCompleted += (sender1, e1) =>
                            {
                                EndLoad(capture);

                                EndLoad(e1, curDoc, locationType, ReplaceObject);
                            };

                            tw.RunWorkerAsync(new[] { dialog.Uri });
                        }
                    }
                    break;

                case ObjectType.SnapShot:

                    var snapshotForm = CreateSnapshotForm();
                    // A double-click copies the whole primary screen; HideOverlay runs first and
                    // the copy takes whatever is on screen at that moment.
                    snapshotForm.DoubleClick += (sender, e) =>
                    {
                        HideOverlay(snapshotForm);
                        Rectangle bounds = Screen.PrimaryScreen.Bounds;
                        var bitmap = new Bitmap(bounds.Width, bounds.Height);
                        using (var graphics = Graphics.FromImage(bitmap))
                        {
                            graphics.CopyFromScreen(Point.Empty, Point.Empty, bounds.Size);
                        }
                        replaceObjects.Add(new DrawPage(new DrawObject[] { new DrawImage(bitmap) }));

                        ReplaceObject(curDoc, locationType, replaceObjects.ToArray());

                        snapshotForm.Close();
                        Activate();
                    };
                    snapshotForm.Show();
                    Refresh();
                    break;

                case ObjectType.Capturing:

                    var captureForm = CreateCaptureForm();
                    // Releasing the button ends the drag and copies the region between the stored
                    // corners into a new page.
                    captureForm.MouseUp += (sender, e) =>
                    {
                        isMouseDown = false;
                        var topLeft = new Point(currentTopLeft.X, currentTopLeft.Y);
                        var bounds = new Rectangle(currentTopLeft.X, currentTopLeft.Y, currentBottomRight.X - currentTopLeft.X, currentBottomRight.Y - currentTopLeft.Y);
                        // Bitmap rejects a zero width or height, so a click with no drag returns
                        // here and the overlay stays open for another try.
                        if (bounds.Width == 0 || bounds.Height == 0)
                            return;
                        HideOverlay(captureForm);
                        var bitmap = new Bitmap(bounds.Width, bounds.Height);
                        using (var graphics = Graphics.FromImage(bitmap))
                        {
                            // The region starting at screen point topLeft is copied to the
                            // bitmap's origin, so the bitmap is exactly the dragged area.
                            graphics.CopyFromScreen(topLeft, Point.Empty, bounds.Size);
                        }
                        replaceObjects.Add(new DrawPage(new DrawObject[] { new DrawImage(bitmap) }));

                        ReplaceObject(curDoc, locationType, replaceObjects.ToArray());

                        captureForm.Close();
                        Activate();
                    };
                    captureForm.Show();
                    Refresh();
                    break;

                // Any other object type passes an empty array, which the static overload applies
                // as no change.
                default:
                    ReplaceObject(curDoc, locationType, replaceObjects.ToArray());
                    break;
            }
        }
        #endregion

        #region Insert Object

        /// <summary>
        /// Gathers pages from the same sources as ReplaceObject, but the result is inserted into
        /// the document that was active when the command began.
        /// </summary>
        void InsertObject(LocationType locationType, ObjectType objectType)
        {
            var c = Controller.GetController();
            var curDoc = c.Application.ActiveDocument as DrawDoc;

            var insertObjects = new List<DrawPage>();

            switch (objectType)
            {
                case ObjectType.Blank:
                    insertObjects.Add(new DrawPage(c.Options.SlideOptions.BlankSlideSize, c.Options.SlideOptions.SlideBackColor));
                    InsertObject(curDoc, locationType, insertObjects.ToArray());
                    break;
                case ObjectType.Existing:

                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        timer.Tick += timer_Tick;
                        timer.Start();

                        statusProgressBar.Visible = true;
                        statusModeLabel.Text = "Open documents...";

                        var capture = new HtmlCapture(1);

                        var tw = new ThreadWorker("Open");
                        tw.DoWork += (sender1, e1) =>
                        {
                            e1.Result = new FileLoadProvider(e1.Argument as string[], capture).Load();
                        };
                        // The capture is released first, then the loaded pages are inserted
                        // through the static InsertObject overload.
                        tw.RunWorkerCompleted += (sender1, e1) =>
                        {
                            EndLoad(capture);

                            EndLoad(e1, curDoc, locationType, InsertObject);
                        };

                        tw.RunWorkerAsync(openFileDialog.FileNames);
                    }
                    break;
                case ObjectType.Web:
                    using (WebDialog dialog = new WebDialog())
                    {
                        if (dialog.ShowDialog() == DialogResult.OK && dialog.Uri != null)
                        {
                            timer.Tick += timer_Tick;
                            timer.Start();

                            statusProgressBar.Visible = true;
                            statusModeLabel.Text = "Open documents...";

                            var capture = new HtmlCapture(1);

                            var tw = new ThreadWorker("Open");
                            tw.DoWork += (sender1, e1) =>
                            {
                                e1.Result = new UriLoadProvider(e1.Argument as Uri[], capture).Load();
                            };
                            tw.RunWorkerCompleted += (sender1, e1) =>
                            {
                                EndLoad(capture);

                                EndLoad(e1, curDoc, locationType, InsertObject);
                            };

                            tw.RunWorkerAsync(new[] { dialog.Uri });
                        }
                    }
                    break;
                case ObjectType.SnapShot:

                    var snapshotForm = CreateSnapshotForm();
                    // The screenshot page is inserted only after the double-click; closing with
                    // Escape inserts nothing.
                    snapshotForm.DoubleClick += (sender, e) =>
                    {
                        HideOverlay(snapshotForm);
                        Rectangle bounds = Screen.PrimaryScreen.Bounds;
                        var bitmap = new Bitmap(bounds.Width, bounds.Height);
                        using (var graphics = Graphics.FromImage(bitmap))
                        {
                            graphics.CopyFromScreen(Point.Empty, Point.Empty, bounds.Size);
                        }
                        insertObjects.Add(new DrawPage(new DrawObject[] { new DrawImage(bitmap) }));

                        InsertObject(curDoc, locationType, insertObjects.ToArray());

                        snapshotForm.Close();
                        Activate();
                    };
                    snapshotForm.Show();
                    Refresh();
                    break;
                case ObjectType.Capturing:

                    var captureForm = CreateCaptureForm();
                    // A zero-size drag returns before any page is added, as in the replace path.
                    captureForm.MouseUp += (sender, e) =>
                    {
                        isMouseDown = false;
                        var topLeft = new Point(currentTopLeft.X, currentTopLeft.Y);
                        var bounds = new Rectangle(currentTopLeft.X, currentTopLeft.Y, currentBottomRight.X - currentTopLeft.X, currentBottomRight.Y - currentTopLeft.Y);
                        if (bounds.Width == 0 || bounds.Height == 0)
                            return;
                        HideOverlay(captureForm);
                        var bitmap = new Bitmap(bounds.Width, bounds.Height);
                        using (var graphics = Graphics.FromImage(bitmap))
                        {
                            graphics.CopyFromScreen(topLeft, Point.Empty, bounds.Size);
                        }
                        insertObjects.Add(new DrawPage(new DrawObject[] { new DrawImage(bitmap) }));

                        InsertObject(curDoc, locationType, insertObjects.ToArray());

                        captureForm.Close();
                        Activate();
                    };
                    captureForm.Show();
                    Refresh();
                    break;

                default:
                    InsertObject(curDoc, locationType, insertObjects.ToArray());
                    break;
            }
        }

        /// <summary>
        /// Turns the location into an insert index: First is 0, Before is the active index, After
        /// one past it, Last the page count. With active index 2 and 5 pages these are 0, 2, 3 and
        /// 5; any other location keeps -1 and nothing happens.
        /// </summary>
        static void InsertObject(DrawDoc doc, LocationType locationType, DrawPage[] insertObjects)
        {
            int pageIndex = -1;
            switch (locationType)
            {
                case LocationType.First:
                    pageIndex = 0;
                    break;

                case LocationType.Before:
                    pageIndex = doc.ActivePageIndex;
                    break;

                case LocationType.After:
                    pageIndex = doc.ActivePageIndex + 1;
                    break;

                case LocationType.Last:
                    pageIndex = doc.Pages.Count;
                    break;
            }

            if (pageIndex >= 0)
            {
                doc.Pages.InsertRange(pageIndex, insertObjects);

                // One log entry holds the whole array and the start index, so the inserted pages
                // are recorded as one action.
                Controller.GetController().Log.AddAction(new ActionRecord(doc.ID, string.Empty, DateTime.Now, new[] { ActionCommand.Add, ActionCommand.Page }, new object[] { insertObjects, pageIndex }), true);
            }
        }
        #endregion

        #region Remove Object

        /// <summary>
        /// Collects the pages and their indices before anything is removed, then removes each page
        /// by reference and logs it with its original index.
        /// </summary>
        static void RemoveObject(LocationType locationType)
        {
            var c = Controller.GetController();
            var curDoc = c.Application.ActiveDocument as DrawDoc;

            var removeIndices = new List<int>();
            var removePages = new List<DrawPage>();

            switch (locationType)
            {
                case LocationType.First:
                    removePages.Add(curDoc.Pages[0]);
                    removeIndices.Add(0);
                    break;

                // Before and After take the active page's neighbours; with active index 3 they are
                // indices 2 and 4.
                case LocationType.Before:
                    removePages.Add(curDoc.Pages[curDoc.ActivePageIndex - 1]);
                    removeIndices.Add(curDoc.ActivePageIndex - 1);
                    break;

                case LocationType.After:
                    removePages.Add(curDoc.Pages[curDoc.ActivePageIndex + 1]);
                    removeIndices.Add(curDoc.ActivePageIndex + 1);
                    break;

                case LocationType.Last:
                    removePages.Add(curDoc.Pages[curDoc.Pages.Count - 1]);
                    removeIndices.Add(curDoc.Pages.Count - 1);
                    break;

                // Current removes every page whose index is in the document's selected indices.
                case LocationType.Current:
                    foreach (int pageIndex in curDoc.SelectedPageIndices)
                    {
                        removeIndices.Add(pageIndex);
                        removePages.Add(curDoc.Pages[pageIndex]);
                    }
                    break;

                case LocationType.All:
                    for (int i = 0; i < curDoc.Pages.Count; i++)
                    {
                        removeIndices.Add(i);
                        removePages.Add(curDoc.Pages[i]);
                    }
                    break;

            }

            // Removal is by page object, not by index, so earlier removals shifting the list do
            // not change which page goes; for All over pages at 0, 1 and 2 the log still records
            // 0, 1 and 2.
            for (int i = 0; i < removeIndices.Count; i++)
            {
                curDoc.Pages.Remove(removePages[i]);
                c.Log.AddAction(new ActionRecord(curDoc.ID, removePages[i].ID, DateTime.Now, new[] { ActionCommand.Remove, ActionCommand.Page }, new object[] { removePages[i], removeIndices[i] }), true);
            }
        }
        #endregion

        #region Replace Object

        /// <summary>
        /// Only Current changes anything; every other location leaves the lists empty and the loop
        /// below does no work. Each replacement is logged with the old page, the new page and the
        /// index.
        /// </summary>
        static void ReplaceObject(DrawDoc doc, LocationType locationType, DrawPage[] replaceObjects)
        {
            var replaceIndices = new List<int>();
            var removePages = new List<DrawPage>();
            var replacePages = new List<DrawPage>();
            switch (locationType)
            {
                case LocationType.Current:
                    // Several new pages are paired in order with the selected indices, up to the
                    // shorter count: 3 selected pages and 2 new ones replace only the first 2
                    // selected.
                    if (replaceObjects.Length > 1)
                    {
                        for (int i = 0; i < Math.Min(doc.SelectedPageIndices.Count, replaceObjects.Length); i++)
                        {
                            replaceIndices.Add(doc.SelectedPageIndices[i]);
                            removePages.Add(doc.Pages[doc.SelectedPageIndices[i]]);
                            replacePages.Add(replaceObjects[i]);
                        }
                    }
                    else if (replaceObjects.Length == 1)
                    {
                        // A single new page is applied to every selected page through
                        // DrawPage.Swap with that old page; an empty array changes nothing.
                        for (int i = 0; i < doc.SelectedPageIndices.Count; i++)
                        {
                            replaceIndices.Add(doc.SelectedPageIndices[i]);
                            removePages.Add(doc.Pages[doc.SelectedPageIndices[i]]);
                            replacePages.Add(DrawPage.Swap(doc.Pages[doc.SelectedPageIndices[i]], replaceObjects[0]));
                        }
                    }
                    break;
                case LocationType.Before:
                    break;
                case LocationType.After:
                    break;
                case LocationType.First:
                    break;
                case LocationType.Last:
                    break;
                case LocationType.All:
                    break;
            }

            for (int i = 0; i < replaceIndices.Count; i++)
            {
                // The new page is written into the same index, so page count and order stay the
                // same.
                doc.Pages[replaceIndices[i]] = replacePages[i];
                Controller.GetController().Log.AddAction(new ActionRecord(doc.ID, doc.Pages[replaceIndices[i]].ID, DateTime.Now, new[] { ActionCommand.Replace, ActionCommand.Page }, new object[] { removePages[i], replacePages[i], replaceIndices[i] }), true);
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Finishes a background load: a failed, cancelled or empty result only flushes memory,
        /// while a successful one gathers the pages of every loaded DrawDoc and passes them to
        /// doObjects with the target document.
        /// </summary>
        static void EndLoad(RunWorkerCompletedEventArgs e, DrawDoc curDoc, LocationType type, DoObjects doObjects)
        {
            // An error is passed to a new DalvetoException, and the method still returns through
            // the early exit below.
            if (e.Error != null)
                new DalvetoException(e.Error);
            if (e.Cancelled || e.Error != null || e.Result == null)
            {
                ToolkitLib.Toolkit.FlushMemory();
                return;
            }

            Document[] docs = e.Result as Document[];
            // An empty document array also ends here without changing the target document.
            if (docs.Length == 0)
            {
                ToolkitLib.Toolkit.FlushMemory();
                return;
            }

            var drawPages = new List<DrawPage>();
            // Pages are gathered in document order and then page order; documents that are not
            // DrawDoc add nothing. Two documents with 2 and 3 pages give 5 pages.
            foreach (Document doc in docs)
                if (doc is DrawDoc)
                    drawPages.AddRange((doc as DrawDoc).Pages);

            // A null delegate means the pages are loaded and then dropped.
            if (doObjects != null)
                doObjects(curDoc, type, drawPages.ToArray());
        }
        #endregion
    }
}
