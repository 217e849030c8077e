/*
 * Builds the drawing tool panel and the slide show controls of the form. InitPaintPanel fills a
 * right-docked, table-layout tool strip with a five-column grid of tool command buttons. Below
 * that grid it hosts controls for pen width, colours, dash style, font, fill and zoom. In Pointer
 * tool mode, their handlers edit the selected objects of the active page and log the old and new
 * values as an action. In any other mode, they change and save the default drawing options
 * instead. InitSlideShow adds a hidden full-screen DrawBox and a button bar that drive a
 * SlideShowPlayer, and bool fields such as isValueChanged and isUpdateWidth are shared between
 * handlers to stop them feeding back into each other.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

using Drawing = System.Drawing;
using Forms = System.Windows.Forms;
using Printing = System.Drawing.Printing;

using DrawLib;
using DocOrg;
using ConfigOrg;

using ToolkitLib;
using MathLib;

namespace TalsaRa
{
    public sealed partial class VirtualBoard : Form
    {
        #region init paint panel
        /// <summary>
        /// Creates paintToolStrip and every control on it, and wires their handlers. The lambdas
        /// capture contr, so every handler uses the controller obtained here rather than fetching
        /// it again on each event.
        /// </summary>
        void InitPaintPanel()
        {
            Controller contr = Controller.GetController();

            //PaintPanel
            this.paintToolStrip = new ToolStrip();
            this.paintToolStrip.Dock = DockStyle.Right;
            this.paintToolStrip.RenderMode = ToolStripRenderMode.Professional;
            this.paintToolStrip.Stretch = true;
            this.paintToolStrip.ShowItemToolTips = true;
            this.paintToolStrip.CanOverflow = true;
            // LayoutStyle must be Table before LayoutSettings is read further down, because only
            // then does the strip return a TableLayoutSettings; with another style the cast would
            // give null.
            this.paintToolStrip.LayoutStyle = ToolStripLayoutStyle.Table;
            this.paintToolStrip.AllowItemReorder = false;
            this.paintToolStrip.GripStyle = ToolStripGripStyle.Hidden;

            // Seventeen tool buttons, one per tool command; their order sets their grid position
            // in the loop below.
            ToolStripButton[] toolPropertyButtons =
            { 
                Toolkit.CreateToolButton(Commands.ToolsPointer),
                Toolkit.CreateToolButton(Commands.ToolsPen),
		        Toolkit.CreateToolButton(Commands.ToolsHighlighter),
		        Toolkit.CreateToolButton(Commands.ToolsEraser),
		        Toolkit.CreateToolButton(Commands.ToolsEraseAll),
		        Toolkit.CreateToolButton(Commands.ToolsRegion),
		        Toolkit.CreateToolButton(Commands.ToolsText),
                Toolkit.CreateToolButton(Commands.ToolsLine),
                Toolkit.CreateToolButton(Commands.ToolsLines),
                Toolkit.CreateToolButton(Commands.ToolsCurve),
                Toolkit.CreateToolButton(Commands.ToolsBezier),
                Toolkit.CreateToolButton(Commands.ToolsRectangle),
                Toolkit.CreateToolButton(Commands.ToolsEllipse),
                Toolkit.CreateToolButton(Commands.ToolsPicture),
                Toolkit.CreateToolButton(Commands.ToolsZoomIn),
                Toolkit.CreateToolButton(Commands.ToolsZoomOut),
                Toolkit.CreateToolButton(Commands.ToolsZoomNon),
            };

            TableLayoutSettings settings = this.paintToolStrip.LayoutSettings as TableLayoutSettings;
            // Each button is fixed at 32x32 and placed by index in a five-column grid: column i %
            // 5, row i / 5. For example, i = 12 (ToolsEllipse) lands at column 2, row 2, and the
            // 17 buttons fill rows 0 to 3, with two in the last row.
            for (int i = 0; i < toolPropertyButtons.Length; ++i)
            {
                toolPropertyButtons[i].AutoSize = false;
                toolPropertyButtons[i].Size = new Size(32, 32);

                settings.SetCellPosition(toolPropertyButtons[i], new TableLayoutPanelCellPosition(i % 5, i / 5));
            }
            this.paintToolStrip.Items.AddRange(toolPropertyButtons);

            // First table row for the property controls, directly below the four rows the tool
            // buttons take (17 buttons / 5 per row rounded up = 4).
            int HEIGTH_START = 4;

            this.slideColorButton = new Button();
            this.slideColorButton.Size = new Size(80, 30);
            this.slideColorButton.BackColor = contr.Options.SlideOptions.SlideBackColor;

            this.colorButton = new Button();
            this.colorButton.Size = new Size(80, 30);
            this.colorButton.BackColor = contr.Options.DrawOptions.Color;

            this.fontButton = new Button();
            this.fontButton.Size = new Size(160, 30);
            this.fontButton.BackColor = Color.White;
            this.fontButton.ForeColor = Color.Black;
            // The caption shows the default font as name and point size, for example "Arial, 12
            // pt"; the font handler rebuilds it the same way.
            this.fontButton.Text = contr.Options.DrawOptions.Font.Name + ", " + contr.Options.DrawOptions.Font.Size + " pt";

            // The up-down and the width track bar share the range 1 to 30, so either one can copy
            // its value into the other without going out of range.
            this.widthUpDown = new NumericUpDown();
            this.widthUpDown.Size = new Size(40, 20);
            this.widthUpDown.Minimum = 1;
            this.widthUpDown.Maximum = 30;
            this.widthUpDown.Value = contr.Options.DrawOptions.Width;

            this.dashStyleCombo = new DashStyleComboBox();
            this.dashStyleCombo.Size = new Size(160, 30);
            this.dashStyleCombo.BackColor = Color.White;
            this.dashStyleCombo.ForeColor = Color.Black;
            this.dashStyleCombo.SelectedItem = contr.Options.DrawOptions.DashStyle;

            this.fillCheckBox = new CheckBox();
            this.fillCheckBox.Size = new Size(60, 17);
            this.fillCheckBox.Text = "Fill";
            this.fillCheckBox.BackColor = ProfessionalColors.ToolStripGradientMiddle;
            this.fillCheckBox.Checked = contr.Options.DrawOptions.IsFillFigure;

            this.widthTrackBar = new TrackBar();
            this.widthTrackBar.Orientation = Orientation.Horizontal;
            this.widthTrackBar.Minimum = 1;
            this.widthTrackBar.Maximum = 30;
            this.widthTrackBar.Value = contr.Options.DrawOptions.Width;

            // The zoom value is a percentage, from 1% to 10000%, that starts at 100%; the zoom
            // handler divides it by 100 to get the document's ViewScale.
            this.zoomTrackBar = new TrackBar();
            this.zoomTrackBar.Orientation = Orientation.Horizontal;
            this.zoomTrackBar.Minimum = 1;
            this.zoomTrackBar.Maximum = 10000;
            this.zoomTrackBar.Value = 100;

            toolZoomLabel = new ToolStripLabel();
            toolZoomLabel.ToolTipText = "Zoom";
            toolZoomLabel.AutoSize = false;
            toolZoomLabel.Width = 40;
            toolZoomLabel.Height = 50;
            toolZoomLabel.Padding = new Padding(0, 20, 0, 0);
            toolZoomLabel.Text = "100%";

            // Wrapping the track bar in a ToolStripControlHost lets a plain WinForms control sit
            // in the tool strip's table layout.
            this.toolZoomTrackBar = new ToolStripControlHost(this.zoomTrackBar);
            toolZoomTrackBar.ToolTipText = "Zoom";
            toolZoomTrackBar.Padding = new Padding(0, 20, 0, 0);

            // A dash style choice either restyles the pens of the selected objects or becomes the
            // new default dash style, depending on the tool mode.
            this.dashStyleCombo.SelectedIndexChanged += (sender, e) =>
            {
                // While isUpdateDashStyle is true, a selection change is ignored, so setting the
                // combo from code does not alter objects or options.
                if (this.isUpdateDashStyle)
                {
                    return;
                }

                DashStyle style = (DashStyle)dashStyleCombo.SelectedItem;

                // In Pointer mode the choice applies only to the current selection. Nothing
                // happens when no document is open, and the default options stay unchanged.
                if (contr.Options.GUIOptions.ToolMode == ToolMode.Pointer)
                {
                    if (contr.Application.Documents.Count > 0)
                    {
                        DrawDoc drawDoc = contr.Application.ActiveDocument as DrawDoc;
                        DrawPage drawPage = drawDoc.ActivePage;
                        List<string> ids = new List<string>();
                        List<DashStyle> dashStyles = new List<DashStyle>();
                        // The IDs and previous dash styles are collected in parallel, in the same
                        // order, so the logged record can pair each object with its old value.
                        foreach (DrawObject drawObj in drawPage.SelectedObjects)
                        {
                            ids.Add(drawObj.ID);
                            dashStyles.Add(drawObj.Pen.DashStyle);
                            drawObj.Pen.DashStyle = style;
                        }
                        // Change is called once after all pens are updated, rather than once per
                        // object.
                        drawPage.Change();
                        // The record holds the three-part command Change/Object/DashStyle, then
                        // the object IDs, their old styles and the single new style.
                        contr.Log.AddAction(new ActionRecord(drawDoc.ID, drawPage.ID, DateTime.Now, new ActionCommand[3] { ActionCommand.Change, ActionCommand.Object, ActionCommand.DashStyle },
                            new object[] { ids.ToArray(), dashStyles.ToArray(), style }), true);
                    }
                }
                else
                {
                    // Options are saved only when the style really differs, which avoids a save
                    // when the same entry is picked again.
                    if (style != contr.Options.DrawOptions.DashStyle)
                    {
                        contr.Options.DrawOptions.DashStyle = style;
                        contr.Options.DrawOptions.Save();
                    }
                }
            };

            // Same pattern as the dash style handler, for the Filled flag of the selected objects
            // or the default IsFillFigure option.
            this.fillCheckBox.CheckedChanged += (sender, e) =>
            {
                if (this.isUpdateFilled)
                {
                    return;
                }

                if (contr.Options.GUIOptions.ToolMode == ToolMode.Pointer)
                {
                    if (contr.Application.Documents.Count > 0)
                    {
                        DrawDoc drawDoc = contr.Application.ActiveDocument as DrawDoc;
                        DrawPage drawPage = drawDoc.ActivePage;
                        List<string> ids = new List<string>();
                        List<bool> filled = new List<bool>();
                        foreach (DrawObject drawObj in drawPage.SelectedObjects)
                        {
                            ids.Add(drawObj.ID);
                            filled.Add(drawObj.Filled);
                            drawObj.Filled = fillCheckBox.Checked;
                        }
                        drawPage.Change();
                        contr.Log.AddAction(new ActionRecord(drawDoc.ID, drawPage.ID, DateTime.Now, new ActionCommand[3] { ActionCommand.Change, ActionCommand.Object, ActionCommand.Fill },
                            new object[] { ids.ToArray(), filled.ToArray(), fillCheckBox.Checked }), true);
                    }
                }
                else
                {
                    // The default option is stored and saved on every change, without comparing it
                    // to the old value first.
                    contr.Options.DrawOptions.IsFillFigure = fillCheckBox.Checked;
                    contr.Options.DrawOptions.Save();
                }
                
            };

            // The slide background colour is always stored as the default option and, when a
            // document is open, also applied to the active page.
            this.slideColorButton.Click += (sender, e) =>
            {
                this.colorDialog.Color = contr.Options.SlideOptions.SlideBackColor;
                if (this.colorDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Choosing the colour that is already set, or cancelling the dialog, changes
                    // nothing.
                    if (this.colorDialog.Color != contr.Options.SlideOptions.SlideBackColor)
                    {
                        if (contr.Application.Documents.Count > 0)
                        {
                            DrawDoc drawDoc = contr.Application.ActiveDocument as DrawDoc;
                            DrawPage drawPage = drawDoc.ActivePage;
                            // The record holds the page's old and new back colour, so it is added
                            // before BackColor is overwritten.
                            contr.Log.AddAction(new ActionRecord(drawDoc.ID, drawPage.ID, DateTime.Now, new ActionCommand[3] { ActionCommand.Change, ActionCommand.Page, ActionCommand.Color },
                                new object[] { drawPage.BackColor, colorDialog.Color }), true);
                            drawPage.BackColor = colorDialog.Color;
                        }
                        // The button and the saved option are updated even when no document is
                        // open.
                        this.slideColorButton.BackColor = colorDialog.Color;
                        contr.Options.SlideOptions.SlideBackColor = colorDialog.Color;
                        contr.Options.SlideOptions.Save();
                    }
                }
            };

            // The dialog opens on the default pen colour. The OK result is then applied to the
            // selected objects' pens in Pointer mode, or stored as the default otherwise.
            this.colorButton.Click += (sender, e) =>
            {
                this.colorDialog.Color = contr.Options.DrawOptions.Color;
                if (this.colorDialog.ShowDialog(this) == DialogResult.OK)
                {
                    if (contr.Options.GUIOptions.ToolMode == ToolMode.Pointer)
                    {
                        if (contr.Application.Documents.Count > 0)
                        {
                            DrawDoc drawDoc = contr.Application.ActiveDocument as DrawDoc;
                            DrawPage drawPage = drawDoc.ActivePage;
                            List<string> ids = new List<string>();
                            List<Color> colors = new List<Color>();
                            foreach (DrawObject drawObj in drawPage.SelectedObjects)
                            {
                                ids.Add(drawObj.ID);
                                colors.Add(drawObj.Pen.Color);
                                drawObj.Pen.Color = colorDialog.Color;
                            }
                            drawPage.Change();
                            // In Pointer mode the button shows the new colour only when a document
                            // is open, and the default DrawOptions.Color is left as it was.
                            this.colorButton.BackColor = colorDialog.Color;
                            contr.Log.AddAction(new ActionRecord(drawDoc.ID, drawPage.ID, DateTime.Now, new ActionCommand[3] { ActionCommand.Change, ActionCommand.Object, ActionCommand.Color },
                                new object[] { ids.ToArray(), colors.ToArray(), colorDialog.Color }), true);
                        }
                    }
                    else
                    {
                        // Outside Pointer mode the button and the option change only when a
                        // different colour was picked.
                        if(colorDialog.Color != contr.Options.DrawOptions.Color)
                        {
                            this.colorButton.BackColor = colorDialog.Color;
                            contr.Options.DrawOptions.Color = colorDialog.Color;
                            contr.Options.DrawOptions.Save();
                        }
                    }
                }
            };

            // A font choice is applied to the selected text objects in Pointer mode, or saved as
            // the default font otherwise.
            this.fontButton.Click += (sender, e) =>
            {
                this.fontDialog.Font = contr.Options.DrawOptions.Font;
                if (fontDialog.ShowDialog(this) == DialogResult.OK)
                {
                    if (contr.Options.GUIOptions.ToolMode == ToolMode.Pointer)
                    {
                        if (contr.Application.Documents.Count > 0)
                        {
                            DrawDoc drawDoc = contr.Application.ActiveDocument as DrawDoc;
                            DrawPage drawPage = drawDoc.ActivePage;
                            List<string> ids = new List<string>();
                            List<Font> fonts = new List<Font>();
                            
                            // Only DrawString objects are affected; other selected objects are
                            // skipped and do not appear in the logged IDs.
                            foreach (DrawLib.DrawObject dObj in drawPage.SelectedObjects)
                            {
                                if (dObj is DrawString)
                                {
                                    ids.Add(dObj.ID);
                                    // A clone of the old font is logged, so the record keeps its
                                    // own Font instance separate from the one being replaced.
                                    fonts.Add((Font)(dObj as DrawString).Font.Clone());

                                    SizeF tmpStrSize = SizeF.Empty;
                                    float ratioWidth;
                                    float ratioHeight;
                                    float emSize;

                                    // Measures the text with its current font and divides the
                                    // object's size by that natural size, giving how far the user
                                    // has stretched the text box.
                                    using (Graphics gr = Graphics.FromHwnd(this.Handle))
                                    {
                                        tmpStrSize = gr.MeasureString((dObj as DrawString).String, (dObj as DrawString).Font);
                                    
                                        ratioWidth = dObj.Size.Width / tmpStrSize.Width;
                                        ratioHeight = dObj.Size.Height / tmpStrSize.Height;
                                    }
                                    // Measures the same text with the new font. The em size
                                    // converts points to pixels using the vertical DPI, for
                                    // example 12 pt at 96 DPI gives 96 * 12 / 72 = 16.
                                    using (Graphics gr = Graphics.FromHwnd(this.Handle))
                                    {
                                        tmpStrSize = gr.MeasureString((dObj as DrawString).String, fontDialog.Font);
                                        emSize = gr.DpiY * fontDialog.Font.Size / 72f;
                                    }

                                    (dObj as DrawString).EmSize = emSize;
                                    (dObj as DrawString).Font = (Font)fontDialog.Font.Clone();
                                    // The box keeps its location and its stretch ratios. For
                                    // example, an object 200x40 whose text measured 100x20 has
                                    // ratios 2 and 2, and if the new font measures 150x30, the new
                                    // bounds are 300x60.
                                    dObj.Bounds = new RectangleF(dObj.Location, new SizeF(ratioWidth * tmpStrSize.Width, ratioHeight * tmpStrSize.Height));
                                }
                            }
                            // The button text is set and the action is logged even when no
                            // DrawString was selected; in that case the logged arrays are empty.
                            drawPage.Change();
                            
                            this.fontButton.Text = fontDialog.Font.Name + ", " + fontDialog.Font.Size + " pt";

                            contr.Log.AddAction(new ActionRecord(drawDoc.ID, drawPage.ID, DateTime.Now, new ActionCommand[3] { ActionCommand.Change, ActionCommand.Object, ActionCommand.Font },
                                    new object[] { ids.ToArray(), fonts.ToArray(), fontDialog.Font }), true);
                        }
                    }
                    else
                    {
                        // Font.Equals is used here, so picking the same font again does not
                        // rewrite or save the options.
                        if (!fontDialog.Font.Equals(contr.Options.DrawOptions.Font))
                        {
                            this.fontButton.Text = fontDialog.Font.Name + ", " + fontDialog.Font.Size + " pt";
                            contr.Options.DrawOptions.Font = fontDialog.Font;
                            contr.Options.DrawOptions.Save();
                        }
                    }
                }
            };

            // The up-down and the width track bar mirror each other. The up-down is the path that
            // edits objects or options and logs the action.
            this.widthUpDown.ValueChanged += (sender, e) =>
            {
                // isUpdateWidth marks a value change made from code. The track bar is still
                // synced, and its own handler then returns on the same flag. isValueChanged means
                // this change was started by the track bar handler, which has already done the
                // work.
                if (isValueChanged || isUpdateWidth)
                {
                    if (isUpdateWidth)
                    {
                        widthTrackBar.Value = (int)widthUpDown.Value;
                    }
                    return;
                }

                // Setting isValueChanged before moving the track bar makes the track bar's handler
                // return at once, so the width is applied only once.
                isValueChanged = true;
                widthTrackBar.Value = (int)widthUpDown.Value;

                // In Pointer mode the new width goes to every selected pen and the old widths are
                // logged. Otherwise it becomes the saved default width.
                if (contr.Options.GUIOptions.ToolMode == ToolMode.Pointer)
                {
                    if (contr.Application.Documents.Count > 0)
                    {
                        DrawDoc drawDoc = contr.Application.ActiveDocument as DrawDoc;
                        DrawPage drawPage = drawDoc.ActivePage;
                        List<string> ids = new List<string>();
                        List<float> widths = new List<float>();
                        foreach (DrawObject drawObj in drawPage.SelectedObjects)
                        {
                            ids.Add(drawObj.ID);
                            widths.Add(drawObj.Pen.Width);
                            drawObj.Pen.Width = (float)widthUpDown.Value;
                        }
                        drawPage.Change();
                        contr.Log.AddAction(new ActionRecord(drawDoc.ID, drawPage.ID, DateTime.Now, new ActionCommand[3] { ActionCommand.Change, ActionCommand.Object, ActionCommand.PenWidth },
                            new object[] { ids.ToArray(), widths.ToArray(), (float)widthUpDown.Value }), true);
                    }
                }
                else
                {
                    contr.Options.DrawOptions.Width = (int)widthUpDown.Value;
                    contr.Options.DrawOptions.Save();
                }

                // The guard is cleared only after all work is done, so later user changes on
                // either control are handled normally.
                isValueChanged = false;
            };

            // This handles the user dragging the width bar. It copies the value into the up-down,
            // whose handler then returns because isValueChanged is set.
            this.widthTrackBar.ValueChanged += (sender, e) =>
            {
                if (isValueChanged || isUpdateWidth)
                {
                    return;
                }

                isValueChanged = true;
                // The up-down's value is read back below, so the selected pens get the same value
                // the bar shows.
                widthUpDown.Value = widthTrackBar.Value;

                if (contr.Options.GUIOptions.ToolMode == ToolMode.Pointer)
                {
                    if (contr.Application.Documents.Count > 0)
                    {
                        // On this path the selected pens are resized and the page is marked
                        // changed, without adding an action record.
                        foreach (DrawObject drawObj in (contr.Application.ActiveDocument as DrawDoc).ActivePage.SelectedObjects)
                        {
                            drawObj.Pen.Width = (float)widthUpDown.Value;
                        }
                        (contr.Application.ActiveDocument as DrawDoc).ActivePage.Change();
                    }
                }
                else
                {
                    contr.Options.DrawOptions.Width = widthTrackBar.Value;
                    contr.Options.DrawOptions.Save();
                }

                isValueChanged = false;
            };

            // Turns the zoom percentage into the active document's ViewScale, for example 250
            // gives 2.5.
            this.zoomTrackBar.ValueChanged += (sender, e) =>
            {
                // The label is updated before the early return below, so it follows the bar even
                // with no document open or while isZoomChanged is set.
                toolZoomLabel.Text = zoomTrackBar.Value + "%";

                // isZoomChanged lets the bar be moved from code without writing the value back
                // into the document.
                if (contr.Application.Documents.Count == 0 || isZoomChanged)
                {
                    return;
                }

                DrawDoc drawDoc = contr.Application.ActiveDocument as DrawDoc;

                // ViewScale is assigned only when it differs, so the document is not given the
                // same scale again.
                if (!drawDoc.ViewScale.Equals((float)zoomTrackBar.Value / 100))
                {
                    drawDoc.ViewScale = (float)zoomTrackBar.Value / 100;
                }
            };

            // Each property control is wrapped in a ToolStripControlHost with AutoSize off, so the
            // sizes set here and the table layout decide its place.
            this.toolNumUpDown = new ToolStripControlHost(widthUpDown);
            toolNumUpDown.AutoSize = false;
            toolNumUpDown.Height = 40;
            toolNumUpDown.ToolTipText = "Pen width";

            this.toolTrackBar = new ToolStripControlHost(this.widthTrackBar);
            toolTrackBar.AutoSize = false;
            toolTrackBar.ToolTipText = "Pen width";

            this.toolSlideColorButton = new ToolStripControlHost(this.slideColorButton);
            toolSlideColorButton.AutoSize = false;
            toolSlideColorButton.ToolTipText = "Slide background color";

            this.toolColorButton = new ToolStripControlHost(this.colorButton);
            toolColorButton.AutoSize = false;
            toolColorButton.ToolTipText = "Pen color";

            this.toolFontButton = new ToolStripControlHost(this.fontButton);
            toolFontButton.AutoSize = false;
            toolFontButton.ToolTipText = "Font";

            this.toolDashStyleCombo = new ToolStripControlHost(this.dashStyleCombo);
            toolDashStyleCombo.AutoSize = false;
            toolDashStyleCombo.ToolTipText = "Dash style";

            this.toolCheckBox = new ToolStripControlHost(this.fillCheckBox);
            toolCheckBox.AutoSize = false;
            toolCheckBox.Height = 40;
            toolCheckBox.ToolTipText = "Is filled";

            // Property rows from HEIGTH_START down: width up-down and bar; slide and pen colour;
            // dash style; font; fill; zoom label and bar. Each item's column plus its span stays
            // within the five grid columns.
            settings.SetCellPosition(toolNumUpDown, new TableLayoutPanelCellPosition(0, HEIGTH_START));
            settings.SetCellPosition(toolTrackBar, new TableLayoutPanelCellPosition(1, HEIGTH_START));            
            settings.SetCellPosition(toolSlideColorButton, new TableLayoutPanelCellPosition(0, HEIGTH_START + 1));
            settings.SetCellPosition(toolColorButton, new TableLayoutPanelCellPosition(2, HEIGTH_START + 1));
            settings.SetCellPosition(toolDashStyleCombo, new TableLayoutPanelCellPosition(0, HEIGTH_START + 2));
            settings.SetCellPosition(toolFontButton, new TableLayoutPanelCellPosition(0, HEIGTH_START + 3));
            settings.SetCellPosition(toolCheckBox, new TableLayoutPanelCellPosition(0, HEIGTH_START + 4));
            settings.SetCellPosition(toolZoomLabel, new TableLayoutPanelCellPosition(0, HEIGTH_START + 5));
            settings.SetCellPosition(toolZoomTrackBar, new TableLayoutPanelCellPosition(1, HEIGTH_START + 5));
            
            // The spans fill each row of the grid, for example the width bar starts at column 1
            // and spans 4, which reaches column 4, the last one.
            settings.SetColumnSpan(toolNumUpDown, 1);
            settings.SetColumnSpan(toolTrackBar, 4);
            settings.SetColumnSpan(toolSlideColorButton, 2);
            settings.SetColumnSpan(toolColorButton, 3);
            settings.SetColumnSpan(toolDashStyleCombo, 5);
            settings.SetColumnSpan(toolFontButton, 5);
            settings.SetColumnSpan(toolCheckBox, 4);
            settings.SetColumnSpan(toolZoomLabel, 1);
            settings.SetColumnSpan(toolZoomTrackBar, 4);

            // The hosts are added after their cell positions and spans are set;
            // TableLayoutSettings keeps those settings for each item.
            this.paintToolStrip.Items.AddRange(new ToolStripItem[] {
		    this.toolNumUpDown,
		    this.toolTrackBar,
		    this.toolSlideColorButton,
		    this.toolColorButton,
		    this.toolDashStyleCombo,
		    this.toolFontButton,
		    this.toolCheckBox,
            this.toolZoomLabel,
            this.toolZoomTrackBar
            });
        }
        #endregion

        #region init slide show
        /// <summary>
        /// Adds the slide show view and its control bar to the form, hidden, and creates the player
        /// that drives them.
        /// </summary>
        private void InitSlideShow()
        {
            this.slideShowImageBox = new DrawBox();
            this.slideShowImageBox.Visible = false;            
            this.slideShowImageBox.Location = new Point(0, 0);
            // The image box covers the primary screen except for a 50-pixel strip at the bottom,
            // which the button panel fills. For example, on a 1920x1080 screen the box is
            // 1920x1030 and the panel starts at y = 1030.
            this.slideShowImageBox.Size = new Size(Screen.PrimaryScreen.Bounds.Width,
                                                                    Screen.PrimaryScreen.Bounds.Height - 50);
            
            this.slideButtonsPanel = new Panel();            
            this.slideButtonsPanel.Location = new Point(0, Screen.PrimaryScreen.Bounds.Height - 50);
            this.slideButtonsPanel.Size = new Size(Screen.PrimaryScreen.Bounds.Width, 50);
            this.slideButtonsPanel.Visible = false;
            this.Controls.Add(this.slideShowImageBox);
            this.Controls.Add(this.slideButtonsPanel);

            // The four navigation buttons act only while the display mode is SlideShow; at other
            // times their clicks are ignored.
            Button firstButton = new Button();
            firstButton.Dock = DockStyle.Left;
            firstButton.Image = Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.FirstSlide.gif");
            firstButton.Click += (sender, e) =>
            {
                Controller controller = Controller.GetController();
                if(controller.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
                {
                    slideShowPlayer.First();
                }
            };

            Button prevButton = new Button();
            prevButton.Dock = DockStyle.Left;
            prevButton.Image = Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.PrevSlide.gif");
            prevButton.Click += (sender, e) =>
            {
                Controller controller = Controller.GetController();
                if (controller.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
                {
                    slideShowPlayer.Prev();
                }
            };

            Button nextButton = new Button();
            nextButton.Dock = DockStyle.Left;
            nextButton.Image = Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.NextSlide.gif");
            nextButton.Click += (sender, e) =>
            {
                Controller controller = Controller.GetController();
                if (controller.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
                {
                    slideShowPlayer.Next();
                }
            };

            Button lastButton = new Button();
            lastButton.Dock = DockStyle.Left;
            lastButton.Image = Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.LastSlide.gif");
            lastButton.Click += (sender, e) =>
            {
                Controller controller = Controller.GetController();
                if (controller.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
                {
                    slideShowPlayer.Last();
                }
            };

            Button startButton = new Button();
            startButton.Dock = DockStyle.Right;
            startButton.Image = Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Start.png");
            // Start, pause and stop call the player directly, with no display mode check.
            startButton.Click += (sender, e) =>
            {
                slideShowPlayer.Start();
            };

            Button pauseButton = new Button();
            pauseButton.Dock = DockStyle.Right;
            pauseButton.Image = Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Pause.png");
            
            pauseButton.Click += (sender, e) =>
            {
                slideShowPlayer.Pause();
            };

            Button stopButton = new Button();
            stopButton.Dock = DockStyle.Right;
            stopButton.Image = Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Stop.png");

            // Stopping also moves the player back to the first slide. The assignment inside the
            // call both unchecks the SlideShow command and passes false to SetSlideShow.
            stopButton.Click += (sender, e) =>
            {
                slideShowPlayer.Stop();
                slideShowPlayer.First();
                SetSlideShow(Commands.SlideShow.Checked = false);
            };
                        

            // Docked controls are laid out from the end of the collection, so this order shows
            // first, previous, next, last from the left edge, and start, pause, stop at the right
            // edge.
            slideButtonsPanel.Controls.AddRange(new Control[] { lastButton, nextButton, prevButton, firstButton, startButton, pauseButton, stopButton });


            // The player must exist before any of the click handlers above run, since they all use
            // slideShowPlayer.
            this.slideShowPlayer = new SlideShowPlayer();

            // On each page change the player's current document becomes the application's active
            // document, and its current page becomes both the active page and the page shown.
            this.slideShowPlayer.PageChanged += (sender, e) =>
                {
                    Controller controller = Controller.GetController();
                    // ActiveDocIndex and ActivePageIndex are taken from the player as they are,
                    // with no range check here.
                    DrawDoc drawDoc = this.slideShowPlayer.Documents[this.slideShowPlayer.ActiveDocIndex] as DrawDoc;
                    controller.Application.ActiveDocument = drawDoc;
                    // For a document with no pages, only the active document changes, and the
                    // image box keeps showing the previous page.
                    if (drawDoc.Pages.Count > 0)
                    {
                        DrawPage drawPage = drawDoc.Pages[this.slideShowPlayer.ActivePageIndex];
                        this.slideShowImageBox.Page = drawPage;
                        (controller.Application.ActiveDocument as DrawDoc).ActivePage = drawPage;
                    }
                };
        }
        #endregion
    }
}
