using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

using DocOrg;
using DrawLib;

namespace TalsaRa
{
    public sealed partial class VirtualBoard : Form
    {
        #region Events

        /// <summary>
        /// Binds the commands and the keys of the window.
        /// </summary>
        void InitEvents()
        {
            InitCommandEvents();

            // Escape leaves the slide show (its command does nothing while the show runs).
            KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Escape && Controller.GetController().Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
                {
                    Commands.SlideShow.Checked = false;
                    SetSlideShow(false);
                }
            };

            // The tool draws on the document shown, also when its draw box appears under a pointer that does not
            // move: Mono need not raise MouseEnter, where the tool is otherwise handed its draw box, for it then.
            dockPanel.ActiveDocumentChanged += (sender, e) =>
            {
                GUIOptions options = Controller.GetController().Options.GUIOptions;
                DrawForm form = dockPanel.ActiveDocument as DrawForm;
                if (options.DrawTool != null && form != null && options.DisplayMode == DisplayMode.Normal && options.DrawTool.Control != form.DrawBox)
                    options.DrawTool.Control = form.DrawBox;
            };

            // Files dropped where no document is shown are opened too.
            dockPanel.AllowDrop = true;
            dockPanel.DragEnter += (sender, e) => OnDragEnter(e);
            dockPanel.DragDrop += (sender, e) => OnDragDrop(e);
        }

        /// <summary>
        /// Files dragged onto the window are taken as a copy.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// Files dropped on the window are opened as the pasted ones are.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            Controller contr = Controller.GetController();
            if (files == null || contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
                return;
            if (contr.Options.GeneralOptions.MakeHistory)
                foreach (string file in files)
                    contr.History.Add(file);
            contr.Loaders[ContentType.Files].Load(files, contr.Options.GeneralOptions.OpenSelectOrder, false, null);
        }

        /// <summary>
        /// Closing the window closes the documents as MDI children would be (each asks to save its changes;
        /// Cancel keeps the window open), keeps the window's state, place and size and ends the program's work.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            Controller contr = Controller.GetController();
            foreach (Document doc in contr.Application.Documents.ToArray())
                if (!CloseDoc(doc, false, !(contr.MustClosed || e.CloseReason == CloseReason.ApplicationExitCall
                    || e.CloseReason == CloseReason.TaskManagerClosing || e.CloseReason == CloseReason.WindowsShutDown)))
                {
                    e.Cancel = true;
                    return;
                }

            contr.Options.GUIOptions.WindowState = WindowState;
            if (WindowState == FormWindowState.Normal)
            {
                contr.Options.GUIOptions.WindowLocation = Location;
                contr.Options.GUIOptions.WindowSize = ClientSize;
            }
            contr.Options.GUIOptions.Save();
            contr.Exit();
        }

        #endregion

        #region Tools

        /// <summary>
        /// The picture the picture tool inserts.
        /// </summary>
        Image ToolPicture { get; set; }

        /// <summary>
        /// The draw box the tools draw on: the slide show's in a slide show, else the active document's.
        /// </summary>
        DrawBox ActiveDrawBox
        {
            get
            {
                Controller contr = Controller.GetController();

                if (contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
                    return slideShowImageBox;

                Form form;
                Document doc = contr.Application.ActiveDocument;
                if (doc != null && contr.ChildForms.TryGetValue(doc, out form) && form is DrawForm)
                    return (form as DrawForm).DrawBox;
                return null;
            }
        }

        /// <summary>
        /// Creates the tool of the current tool mode and attaches it to the active draw box.
        /// </summary>
        void UpdateToolMode()
        {
            Controller contr = Controller.GetController();
            DrawTool tool;

            switch (contr.Options.GUIOptions.ToolMode)
            {
                case ToolMode.Pointer:
                    DrawPointerTool pointerTool = new DrawPointerTool();
                    pointerTool.SelectedObjectChanged += (sender, e) => UpdateDrawParams();
                    tool = pointerTool;
                    break;
                case ToolMode.Pen:
                    tool = new DrawPenTool();
                    break;
                case ToolMode.Highlighter:
                    tool = new DrawBrushTool();
                    break;
                case ToolMode.Eraser:
                    tool = new DrawEraserTool();
                    break;
                case ToolMode.Region:
                    tool = new DrawRegionTool();
                    break;
                case ToolMode.Text:
                    tool = new DrawStringTool();
                    break;
                case ToolMode.Line:
                    tool = new DrawLineTool();
                    break;
                case ToolMode.Lines:
                    tool = new DrawLinesTool();
                    break;
                case ToolMode.Curve:
                    tool = new DrawCurveTool();
                    break;
                case ToolMode.Bezier:
                    tool = new DrawBezierTool();
                    break;
                case ToolMode.Rectangle:
                    tool = new DrawRectangleTool();
                    break;
                case ToolMode.Ellipse:
                    tool = new DrawEllipseTool();
                    break;
                case ToolMode.Picture:
                    tool = new DrawPictureTool() { Image = ToolPicture };
                    break;
                case ToolMode.ZoomIn:
                case ToolMode.ZoomOut:
                    // Each click adds or takes 10% of the page scale.
                    DrawZoomTool zoomTool = new DrawZoomTool(contr.Options.GUIOptions.ToolMode == ToolMode.ZoomIn, 0.1f);
                    zoomTool.ZoomChanged += (sender, e) =>
                    {
                        UpdateZoom((int)((contr.Application.ActiveDocument as DrawDoc).ViewScale * 100));
                        statusNumberLabel.Text = GetInfo();
                    };
                    tool = zoomTool;
                    break;
                case ToolMode.None:
                    tool = null;
                    break;
                default:
                    tool = new DrawHandTool();
                    break;
            }

            if (contr.Options.GUIOptions.DrawTool != null)
                contr.Options.GUIOptions.DrawTool.Dispose();

            contr.Options.GUIOptions.DrawTool = tool;
            if (tool != null)
                tool.Control = ActiveDrawBox;

            UpdateDrawParams();
            contr.UpdateForm(this);
        }

        /// <summary>
        /// Shows in the paint panel the drawing options, or those of the selected objects with the pointer.
        /// </summary>
        void UpdateDrawParams()
        {
            UpdateColor();
            UpdatePenWidth();
            UpdateDashStyle();
            UpdateFont();
            UpdateFilled();
            UpdateBackColor();
        }

        #endregion

        #region Smoothing and interpolation

        void SetSmoothingMode(SmoothingMode mode)
        {
            DrawDoc doc = Controller.GetController().Application.ActiveDocument as DrawDoc;
            doc.SmoothingMode = mode;
            UpdateSmoothingMode(mode);
        }

        void UpdateSmoothingMode(SmoothingMode mode)
        {
            Commands.ToolsSmoothingAntiAlias.Checked = mode == SmoothingMode.AntiAlias;
            Commands.ToolsSmoothingDefault.Checked = mode == SmoothingMode.Default;
            Commands.ToolsSmoothingHighQuality.Checked = mode == SmoothingMode.HighQuality;
            Commands.ToolsSmoothingHighSpeed.Checked = mode == SmoothingMode.HighSpeed;
            Commands.ToolsSmoothingNone.Checked = mode == SmoothingMode.None;
        }

        void SetInterpolationMode(InterpolationMode mode)
        {
            DrawDoc doc = Controller.GetController().Application.ActiveDocument as DrawDoc;
            doc.InterpolationMode = mode;
            UpdateInterpolationMode(mode);
        }

        void UpdateInterpolationMode(InterpolationMode mode)
        {
            Commands.ToolsInterpolationBicubic.Checked = mode == InterpolationMode.Bicubic;
            Commands.ToolsInterpolationBilinear.Checked = mode == InterpolationMode.Bilinear;
            Commands.ToolsInterpolationDefault.Checked = mode == InterpolationMode.Default;
            Commands.ToolsInterpolationHigh.Checked = mode == InterpolationMode.High;
            Commands.ToolsInterpolationHighQualityBicubic.Checked = mode == InterpolationMode.HighQualityBicubic;
            Commands.ToolsInterpolationHighQualityBilinear.Checked = mode == InterpolationMode.HighQualityBilinear;
            Commands.ToolsInterpolationLow.Checked = mode == InterpolationMode.Low;
            Commands.ToolsInterpolationNearestNeighbor.Checked = mode == InterpolationMode.NearestNeighbor;
        }

        #endregion

        #region Slide show

        /// <summary>
        /// Starts or leaves the slide show: the pages of the active document (or of all documents) on the
        /// whole screen with the slide buttons, turned every SlideShowInterval ms while playing.
        /// </summary>
        void SetSlideShow(bool isSlideShow)
        {
            Controller contr = Controller.GetController();
            SlideOptions options = contr.Options.SlideOptions;

            if (slideShowTimer == null)
            {
                slideShowTimer = new Timer();
                slideShowTimer.Tick += (sender, e) => slideShowPlayer.Change();
            }

            if (isSlideShow)
            {
                DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
                List<Document> docs = new List<Document>();

                if (options.IsMultiDocSlideShow)
                    foreach (Document d in contr.Application.Documents)
                        docs.Add(d);
                else
                    docs.Add(doc);

                contr.Options.GUIOptions.DisplayMode = DisplayMode.SlideShow;
                slideShowWindowState = WindowState;
                menuStrip.Visible = toolStrip.Visible = statusStrip.Visible = dockPanel.Visible = false;
                FormBorderStyle = FormBorderStyle.None;
                WindowState = FormWindowState.Maximized;

                slideShowImageBox.BackColor = options.SlideAroundColor;
                slideShowImageBox.Page = doc.ActivePage;
                slideShowImageBox.Visible = slideButtonsPanel.Visible = true;
                slideShowImageBox.BringToFront();
                slideButtonsPanel.BringToFront();

                slideShowPlayer.Start(docs, docs.IndexOf(doc), Math.Max(doc.ActivePageIndex, 0));
                if (!options.IsAutoSlideShowPlay)
                    slideShowPlayer.Pause();

                slideShowTimer.Interval = Math.Max(options.SlideShowInterval, 1);
                slideShowTimer.Start();
            }
            else
            {
                slideShowTimer.Stop();

                slideShowImageBox.Visible = slideButtonsPanel.Visible = false;
                slideShowImageBox.Page = null;

                FormBorderStyle = FormBorderStyle.Sizable;
                WindowState = slideShowWindowState;
                menuStrip.Visible = Commands.ViewMainMenu.Checked;
                toolStrip.Visible = Commands.ViewToolPanel.Checked;
                statusStrip.Visible = Commands.ViewStatusPanel.Checked;
                dockPanel.Visible = true;

                contr.Options.GUIOptions.DisplayMode = DisplayMode.Normal;
            }

            // The tool moves to the draw box now shown.
            if (contr.Options.GUIOptions.DrawTool != null)
                contr.Options.GUIOptions.DrawTool.Control = ActiveDrawBox;
            contr.UpdateForm(this);
        }

        #endregion

        #region Screen snapshot

        /// <summary>
        /// Takes the snapshot or capture overlay off the screen before the screen is copied, and lets the windows
        /// under it repaint: without a compositor (X) the translucent overlay is opaque and would be copied with the screen.
        /// </summary>
        static void HideOverlay(Form overlay)
        {
            overlay.Hide();
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(200);
            System.Windows.Forms.Application.DoEvents();
        }

        #endregion

        #region Locale

        /// <summary>
        /// Translates the commands into the current language: their English text is the key in the WORDS section.
        /// </summary>
        void UpdateLocale()
        {
            foreach (FieldInfo field in typeof(Commands).GetFields(BindingFlags.Static | BindingFlags.Public))
            {
                Command command = field.GetValue(null) as Command;
                if (command == null)
                    continue;

                string[] strings = Commands.GetDefault(command.Name);
                command.Text = LocaleOptions.GetLocaleString("WORDS", strings[0]);
                command.Description = LocaleOptions.GetLocaleString("WORDS", strings[1]);
            }

            if (explorerWindow != null)
                explorerWindow.Text = LocaleOptions.GetLocaleString("WORDS", "Explorer");
            if (thumbWindow != null)
                thumbWindow.Text = LocaleOptions.GetLocaleString("WORDS", "View");
            if (paintWindow != null)
                paintWindow.Text = LocaleOptions.GetLocaleString("WORDS", "Tools");
        }

        #endregion

        #region Help

        /// <summary>
        /// Off Windows, where Help.ShowHelp does nothing, opens the help file in a CHM viewer (xchm).
        /// </summary>
        void ShowHelpViewer(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                System.Diagnostics.Process.Start("xchm", "\"" + path + "\"");
        }

        #endregion
    }
}
