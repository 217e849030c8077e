/*
 * Wires the main board form to the shared controller. It first files this form's commands under
 * document and tool conditions. It then reacts to application document events. For each added
 * drawing document it builds a tree node, a docked drawing form and a set of document handlers; a
 * moved document has its node rebuilt, and a removed one is torn down. The per-document handlers
 * keep the tree, thumbnail panel, status text and tool mode in step with the document, and send
 * activation records through the controller. Form fields such as isNotOwner, curToolMode, fromTree
 * and isClosingDoc are shared across these handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.IO;
using DocOrg;
using DrawLib;
using ConfigOrg;
using ScanLib;
using ToolkitLib;
using WeifenLuo.WinFormsUI.Docking;

namespace TalsaRa
{
	public sealed partial class VirtualBoard : Form
    {
        #region init
        /// <summary>
        /// The handlers registered here use the tree view, dock panel, thumbnail panel and status
        /// label when they fire, so those fields must be set before any document is added. The
        /// method ends by applying the current locale and asking the controller to refresh this
        /// form once.
        /// </summary>
        private void InitController()
        {
            Controller contr = Controller.GetController();
            // Assigning a new EventCommandDictionary replaces any dictionary already stored for
            // this form, so the lists below always start empty.
            contr.CommandItems[this] = new EventCommandDictionary();
            // The IsOwner group holds undo and redo, every drawing tool, the object, smoothing and
            // interpolation commands, and the slide replace, insert, remove, resize and rotate
            // commands. A command may appear in several groups; EditUndo, for example, is also
            // under HasDocSlide and IsFirstPageChange.
            contr.CommandItems[this][EventType.IsOwner].AddRange(new Command[] {Commands.EditRedo, Commands.EditUndo, Commands.EditCut,
				Commands.ToolsEllipse, Commands.ToolsEraseAll, Commands.ToolsHighlighter, Commands.ToolsLine, Commands.ToolsLines, Commands.ToolsCurve, 
                Commands.ToolsBezier, Commands.ToolsPen, Commands.ToolsPointer, Commands.ToolsRectangle, Commands.ToolsPicture, 
				Commands.ToolsRegion, Commands.ToolsText, Commands.ToolsEraser, Commands.ToolsObjects,
				Commands.ToolsObjectsDelete, Commands.ToolsObjectsDeleteAll, Commands.ToolsObjectsRotate, Commands.ToolsObjectsRotateLeft,
				Commands.ToolsObjectsRotateRight, Commands.ToolsObjectsRotateCustom, Commands.ToolsObjectsSelectAll,
				Commands.ToolsObjectsUnselectAll, Commands.ToolsObjectsToBack, Commands.ToolsObjectsToFront,
                Commands.ToolsSmoothing, Commands.ToolsSmoothingAntiAlias, Commands.ToolsSmoothingDefault, Commands.ToolsSmoothingHighQuality,
				Commands.ToolsSmoothingHighSpeed, Commands.ToolsSmoothingNone,
                Commands.ToolsInterpolation, Commands.ToolsInterpolationBicubic, Commands.ToolsInterpolationBilinear, Commands.ToolsInterpolationDefault,
				Commands.ToolsInterpolationHigh, Commands.ToolsInterpolationHighQualityBicubic, Commands.ToolsInterpolationHighQualityBilinear,
				Commands.ToolsInterpolationLow, Commands.ToolsInterpolationNearestNeighbor,
                Commands.SlideReplace, Commands.SlideReplaceByBlank, Commands.SlideReplaceByExisting, Commands.SlideReplaceByWeb,
				Commands.SlideReplaceBySnapShot, Commands.SlideReplaceByCapturing,
                Commands.SlideInsert, Commands.SlideInsertBlankBefore, Commands.SlideInsertBlankAfter, Commands.SlideInsertBlankFirst,
				Commands.SlideInsertBlankLast, Commands.SlideInsertExistingBefore, Commands.SlideInsertExistingAfter, Commands.SlideInsertExistingFirst,
				Commands.SlideInsertExistingLast, Commands.SlideInsertWebBefore, Commands.SlideInsertWebAfter, Commands.SlideInsertWebFirst,
				Commands.SlideInsertWebLast, Commands.SlideInsertSnapShotFirst, Commands.SlideInsertSnapShotBefore, Commands.SlideInsertSnapShotAfter,
                Commands.SlideInsertSnapShotLast, Commands.SlideInsertCapturingFirst, Commands.SlideInsertCapturingBefore,
				Commands.SlideInsertCapturingAfter, Commands.SlideInsertCapturingLast,
				Commands.SlideRemove, Commands.SlideRemoveBefore, Commands.SlideRemoveAfter, Commands.SlideRemoveFirst, 
				Commands.SlideRemoveLast, Commands.SlideRemoveCurrent, Commands.SlideRemoveAll, Commands.SlideResize, 
                Commands.SlideRotate, Commands.SlideRotateRight, Commands.SlideRotateLeft, Commands.SlideRotateCustom
			});
            // The HasDocument group needs only an open document. Of the insert commands, only the
            // First and Last variants are listed here; the Before and After variants are listed
            // under HasDocSlide instead.
            contr.CommandItems[this][EventType.HasDocument].AddRange(new Command[] {Commands.FileClose, Commands.FileCloseAll, 
				Commands.FileSaveAs, Commands.FileSaveAll, Commands.FilePrintPreview, Commands.FilePageSetup, Commands.FilePrint,
				Commands.EditCopy, Commands.EditCut, Commands.SlideShow, 
				Commands.SlideInsert, Commands.SlideInsertBlankFirst, Commands.SlideInsertBlankLast, Commands.SlideInsertExistingFirst,
				Commands.SlideInsertExistingLast, Commands.SlideInsertWebFirst, Commands.SlideInsertWebLast, Commands.SlideInsertSnapShotFirst,
				Commands.SlideInsertSnapShotLast, Commands.SlideInsertCapturingFirst, Commands.SlideInsertCapturingLast
			});
            // Closing all documents but the current one is the only command in the HasSomeDocs
            // group.
            contr.CommandItems[this][EventType.HasSomeDocs].AddRange(new Command[] {Commands.FileCloseAllButThisOne});
            // The HasDocSlide group covers editing, drawing, zoom, view mode, slide navigation,
            // and the replace, relative-insert, remove, resize and rotate slide commands, plus
            // SlideDesktopBackground.
            contr.CommandItems[this][EventType.HasDocSlide].AddRange(new Command[] {Commands.EditRedo, Commands.EditUndo, 
				Commands.EditCopy, Commands.EditCut, 
				Commands.ToolsEllipse, Commands.ToolsEraseAll, Commands.ToolsHighlighter, Commands.ToolsLine, Commands.ToolsLines, Commands.ToolsCurve, Commands.ToolsBezier,
				Commands.ToolsPen, Commands.ToolsPointer, Commands.ToolsRectangle, Commands.ToolsPicture, 
				Commands.ToolsRegion, Commands.ToolsText, Commands.ToolsEraser, Commands.ToolsObjects,
				Commands.ToolsObjectsDelete, Commands.ToolsObjectsDeleteAll, Commands.ToolsObjectsRotate, Commands.ToolsObjectsRotateLeft,
				Commands.ToolsObjectsRotateRight, Commands.ToolsObjectsRotateCustom, Commands.ToolsObjectsSelectAll,
                Commands.ToolsObjectsUnselectAll, Commands.ToolsObjectsToBack, Commands.ToolsObjectsToFront, Commands.ToolsSmoothing,
				Commands.ToolsSmoothingAntiAlias, Commands.ToolsSmoothingDefault, Commands.ToolsSmoothingHighQuality,
				Commands.ToolsSmoothingHighSpeed, Commands.ToolsSmoothingNone,
                Commands.ToolsInterpolation, Commands.ToolsInterpolationBicubic, Commands.ToolsInterpolationBilinear, Commands.ToolsInterpolationDefault,
				Commands.ToolsInterpolationHigh, Commands.ToolsInterpolationHighQualityBicubic, Commands.ToolsInterpolationHighQualityBilinear,
				Commands.ToolsInterpolationLow, Commands.ToolsInterpolationNearestNeighbor, Commands.ToolsZoomIn, Commands.ToolsZoomOut, Commands.ToolsZoomNon,
				Commands.SlideViewMode, Commands.SlideViewModeStretch,
				Commands.SlideViewModeZoom, Commands.SlidePrev, Commands.SlideNext,
				Commands.SlideReplace, Commands.SlideReplaceByBlank, Commands.SlideReplaceByExisting, Commands.SlideReplaceByWeb,
				Commands.SlideReplaceBySnapShot, Commands.SlideReplaceByCapturing,
				Commands.SlideInsertBlankBefore, Commands.SlideInsertBlankAfter, Commands.SlideInsertExistingBefore, Commands.SlideInsertExistingAfter,
				Commands.SlideInsertWebBefore, Commands.SlideInsertWebAfter, Commands.SlideInsertSnapShotBefore, Commands.SlideInsertSnapShotAfter,
				Commands.SlideInsertCapturingBefore, Commands.SlideInsertCapturingAfter,
				Commands.SlideRemove, Commands.SlideRemoveFirst, Commands.SlideRemoveLast, Commands.SlideRemoveCurrent, Commands.SlideRemoveAll, Commands.SlideResize,
				Commands.SlideRotate, Commands.SlideRotateRight, Commands.SlideRotateLeft, Commands.SlideRotateCustom, Commands.SlideDesktopBackground
			});
            // SlidePrev, SlideNext and the remove-before and remove-after commands appear again
            // below, under IsFirstSlide and IsLastSlide.
            contr.CommandItems[this][EventType.HasDocSlides].AddRange(new Command[] {Commands.SlidePrev, Commands.SlideNext, Commands.SlideRemoveBefore,
				Commands.SlideRemoveAfter
			});
            // FileSave is the only command tied to ChangedDoc.
            contr.CommandItems[this][EventType.ChangedDoc].AddRange(new Command[] {Commands.FileSave});
            // The object selection, deletion, ordering and rotation commands are listed here as
            // well as under IsOwner and HasDocSlide.
            contr.CommandItems[this][EventType.IsPointerTool].AddRange(new Command[] {Commands.ToolsObjectsDelete,
				Commands.ToolsObjectsDeleteAll, Commands.ToolsObjectsRotate, Commands.ToolsObjectsRotateLeft, Commands.ToolsObjectsRotateRight, 
				Commands.ToolsObjectsRotateCustom, Commands.ToolsObjectsSelectAll, Commands.ToolsObjectsUnselectAll, Commands.ToolsObjectsToBack,
				Commands.ToolsObjectsToFront
			});
            // The first-slide and last-slide groups each hold the navigation and removal commands
            // that point past that end of the slide list.
            contr.CommandItems[this][EventType.IsFirstSlide].AddRange(new Command[] {Commands.SlidePrev, Commands.SlideRemoveBefore});
            contr.CommandItems[this][EventType.IsLastSlide].AddRange(new Command[] {Commands.SlideNext, Commands.SlideRemoveAfter});
            // Undo is tied to the first position in the page change history, and redo to the last.
            contr.CommandItems[this][EventType.IsFirstPageChange].AddRange(new Command[] {Commands.EditUndo});
            contr.CommandItems[this][EventType.IsLastPageChange].AddRange(new Command[] {Commands.EditRedo});
            InitLoaders();
            // Only ApplicationEventArgs for DrawDoc documents are handled; other event args or
            // document types pass through with no effect. Every document in ae.Docs is processed
            // under the same State.
            contr.FormUpdated += delegate(object sender, EventArgs e) 
            {
                if (e is ApplicationEventArgs)
                {
                    ApplicationEventArgs ae = e as ApplicationEventArgs;
                    foreach (Document doc in ae.Docs)
                    {
                        if (doc is DrawDoc)
                        {
                            if(ae.State == ApplicationState.AddedDoc)
                            {
                                DrawDoc drawDoc = doc as DrawDoc;
                                contr.Log.AddApplicationRecord("Add document", true);
                                // A document whose owner differs from the controller's owner is
                                // recorded in ForeignDocs under its ID with the value false. The
                                // RemovedDoc branch drops this entry again.
                                if (!drawDoc.Owner.Equals(contr.Owner))
                                {
                                    contr.ForeignDocs[drawDoc.ID] = false;
                                }
                                // The node key and Name both use the document ID, so the later
                                // lookups through Nodes[drawDoc.ID] and RemoveByKey find it. Image
                                // index 0 marks document nodes, and index 1 marks page nodes.
                                TreeNode docNode = docTreeView.Nodes.Add(drawDoc.ID, drawDoc.Name);
                                docNode.Name = drawDoc.ID;
                                docNode.ImageIndex = docNode.SelectedImageIndex = docNode.StateImageIndex = 0;
                                for (int i = 0; i < drawDoc.Pages.Count; i++)
                                {
                                    // Page nodes are keyed by page ID but labelled with a
                                    // one-based position, so page 0 shows as "1". The Changed
                                    // handler renumbers these labels after pages are inserted or
                                    // removed.
                                    TreeNode pageNode = docNode.Nodes.Add(drawDoc.Pages[i].ID, (i + 1).ToString());
                                    pageNode.Name = drawDoc.Pages[i].ID;
                                    pageNode.SelectedImageIndex = pageNode.StateImageIndex = pageNode.ImageIndex = 1;
                                }
                                docNode.Expand();
                                DrawForm form = new DrawForm(drawDoc);
                                // The form is stored under its document so that the RemovedDoc
                                // branch can drop it by the same key.
                                contr.ChildForms[drawDoc] = form;
                                // Entering the drawing surface points the current draw tool at
                                // that surface. If no tool is set, the mode is first switched to
                                // Hand and UpdateToolMode runs. A document with no pages is left
                                // untouched.
                                form.DrawBox.MouseEnter += delegate(object sender1, EventArgs e1)
                                {
                                    ControlToolkit.InvokeIfNeeded(this, delegate()
                                    {
                                        if (drawDoc.Pages.Count == 0)
                                        {
                                            return;
                                        }
                                        if (contr.Options.GUIOptions.DrawTool == null)
                                        {
                                            contr.Options.GUIOptions.ToolMode = ToolMode.Hand;
                                            UpdateToolMode();
                                        }
                                        // The control is reassigned only when it differs, so
                                        // repeated mouse entries over the same surface leave the
                                        // tool as it is.
                                        if (contr.Options.GUIOptions.DrawTool.Control == null ||
                                             !contr.Options.GUIOptions.DrawTool.Control.Equals(form.DrawBox)) {
                                            contr.Options.GUIOptions.DrawTool.Control = form.DrawBox;
                                        }
                                    });
                                };
                                form.FormClosed += delegate(object sender1, FormClosedEventArgs e1)
                                {
                                    dockPanel.RemoveContent(form);
                                };
                                // Activating or deactivating the child form affects the document
                                // only while isDockPanelVisible is false; otherwise both handlers
                                // do nothing.
                                form.Activated += delegate(object sender1, EventArgs e1)
                                {
                                    if (!isDockPanelVisible && form.Document != null)
                                    {
                                        contr.Application.ActiveDocument = form.Document;
                                    }
                                };
                                form.Deactivate += delegate(object sender1, EventArgs e1)
                                {
                                    if (!isDockPanelVisible && form.Document != null)
                                    {
                                        form.Document.Deactivate();
                                    }
                                };
                                form.DockAreas = DockAreas.Document;
                                form.ToolTipText = doc.Path;
                                // Opening is logged as an action record. It carries the document
                                // ID, an empty page ID, the Open and Document commands, and the
                                // document itself as the argument.
                                contr.Log.AddAction(new ActionRecord(drawDoc.ID, string.Empty, DateTime.Now, new ActionCommand[] {
                                    ActionCommand.Open, ActionCommand.Document}, new object[] {drawDoc}), true);
                                // The body runs through ControlToolkit.InvokeIfNeeded on this
                                // form, as every document handler below does.
                                drawDoc.Activated += delegate(object sender1, DocEventArgs e1)
                                {
                                    ControlToolkit.InvokeIfNeeded(this, delegate()
                                    {
                                        try
                                        {
                                            contr.Log.AddApplicationRecord("Activated document", true);
                                            // Switching to a foreign document saves the current
                                            // tool mode in curToolMode and forces Hand. Switching
                                            // back to an owned document while isNotOwner is set
                                            // restores the saved mode.
                                            if (!drawDoc.Owner.Equals(contr.Owner))
                                            {
                                                isNotOwner = true;
                                                curToolMode = contr.Options.GUIOptions.ToolMode;
                                                contr.Options.GUIOptions.ToolMode = ToolMode.Hand;
                                                UpdateToolMode();
                                            }
                                            else if (isNotOwner)
                                            {
                                                isNotOwner = false;
                                                contr.Options.GUIOptions.ToolMode = curToolMode;
                                                UpdateToolMode();
                                            }
                                            thumbPanel.Document = drawDoc;
                                            // While fromTree is set, the tree selection is left
                                            // alone. Otherwise the document node is selected, or
                                            // its active page node when there is an active page.
                                            if (!fromTree)
                                            {
                                                if (drawDoc.ActivePage == null)
                                                {
                                                    docTreeView.SelectedNode = docTreeView.Nodes[drawDoc.ID];
                                                }
                                                else
                                                {
                                                    docTreeView.SelectedNode = docTreeView.Nodes[drawDoc.ID].Nodes[drawDoc.ActivePage.ID];
                                                }
                                            }
                                            UpdateDrawParams();
                                            UpdateSmoothingMode(drawDoc.SmoothingMode);
                                            UpdateInterpolationMode(drawDoc.InterpolationMode);
                                            statusNumberLabel.Text = GetInfo();
                                            if (drawDoc.Pages.Count > 0)
                                            {
                                                // ViewScale is a factor, so 1.25 becomes 125; the
                                                // cast truncates, so 0.333 becomes 33. This step is
                                                // skipped for a document with no pages.
                                                UpdateZoom((int)(drawDoc.ViewScale * 100));
                                            }
                                            contr.UpdateForm(this);
                                            // No activation packet is sent while isClosingDoc is
                                            // set. The packet wraps an ActionRecord with the
                                            // document ID, an empty page ID and the Activate and
                                            // Document commands.
                                            if (!isClosingDoc)
                                            {
                                                contr.Send(new PacketItem[] {new PacketItem(PipeCommand.PACKET, PacketCommand.PACKET_NORMAL, DateTime.Now,
                                                    new object[] {new ActionRecord(drawDoc.ID, string.Empty, DateTime.Now, new ActionCommand[] {
									                ActionCommand.Activate, ActionCommand.Document}, null)})}, true);
                                            }
                                            this.Refresh();
                                            dockPanel.Refresh();
                                            ToolkitLib.Toolkit.FlushMemory();
                                        }
                                        catch (Exception exc)
                                        {
                                            // Any exception in this handler is passed to a new
                                            // DalvetoException and not rethrown, so the steps
                                            // after the failing one are skipped.
                                            new DalvetoException(exc);
                                        }
                                    });
                                };
                                drawDoc.ViewChanged += delegate(object sender1, DrawDocEventArgs e1)
                                {
                                    ControlToolkit.InvokeIfNeeded(this, delegate(DrawDocEventArgs e2)
                                    {
                                        statusNumberLabel.Text = GetInfo();
                                    }, e1);
                                };
                                drawDoc.Changed += delegate(object sender1, DrawDocEventArgs e1)
                                {
                                    ControlToolkit.InvokeIfNeeded(this, delegate(DrawDocEventArgs e2)
                                    {
                                        contr.Log.AddApplicationRecord("Changed document", true);
                                        UpdateBackColor();
                                        contr.UpdateForm(this);
                                        // The tree is patched to match the page change described
                                        // by e1.State. Any other state only refreshes the back
                                        // color and the form.
                                        switch (e1.State)
                                        {
                                            case DrawDocState.Cleared:
                                                docTreeView.Nodes[drawDoc.ID].Nodes.Clear();
                                                break;
                                            case DrawDocState.Removed:
                                                for (int i = 0; i < e1.Indices.Length; i++)
                                                {
                                                    // Each earlier removal shifts later nodes down by
                                                    // one, so the i-th index is reduced by i; this
                                                    // relies on Indices being in ascending order. For
                                                    // Indices {2, 5}, node 2 is removed first, then node
                                                    // 4, which was node 5.
                                                    docTreeView.Nodes[drawDoc.ID].Nodes.RemoveAt(e1.Indices[i] - i);
                                                }
                                                // Labels are renumbered from the first removed
                                                // position onward; nodes before that position keep
                                                // their numbers.
                                                for (int i = e1.Indices[0]; i < docTreeView.Nodes[drawDoc.ID].Nodes.Count; i++)
                                                {
                                                    docTreeView.Nodes[drawDoc.ID].Nodes[i].Text = (i + 1).ToString();
                                                }
                                                break;
                                            case DrawDocState.Inserted:
                                                // Indices holds the start position and the count.
                                                // For {3, 2}, nodes are inserted at positions 3 and
                                                // 4 with labels "4" and "5", and every node from
                                                // position 5 on is relabelled.
                                                for (int i = e1.Indices[0]; i < e1.Indices[0] + e1.Indices[1]; i++)
                                                {
                                                    TreeNode pageNode = docTreeView.Nodes[drawDoc.ID].Nodes.Insert(i, drawDoc.Pages[i].ID, (i + 1).ToString());
                                                    pageNode.Name = drawDoc.Pages[i].ID;
                                                    pageNode.ImageIndex = pageNode.SelectedImageIndex = pageNode.StateImageIndex = 1;
                                                }
                                                for (int i = e1.Indices[0] + e1.Indices[1]; i < docTreeView.Nodes[drawDoc.ID].Nodes.Count; i++)
                                                {
                                                    docTreeView.Nodes[drawDoc.ID].Nodes[i].Text = (i + 1).ToString();
                                                }

                                                if (drawDoc.ActivePage != null)
                                                {
                                                    docTreeView.SelectedNode = docTreeView.Nodes[drawDoc.ID].Nodes[drawDoc.ActivePage.ID];
                                                }
                                                break;
                                        }
                                    }, e1);
                                };
                                drawDoc.Saved += delegate(object sender1, DocEventArgs e1)
                                {
                                    ControlToolkit.InvokeIfNeeded(this, delegate()
                                    {
                                        contr.Log.AddApplicationRecord("Saved document", true);
                                        contr.UpdateForm(this);
                                    });
                                };
                                // This handler works only when an active page exists. It syncs the
                                // tree unless fromTree is set, then refreshes the status text. It
                                // also sends a packet carrying both the document and page IDs;
                                // unlike document activation, isClosingDoc does not block this
                                // send.
                                drawDoc.ActivePageIndexChanged += delegate(object sender1, EventArgs e1)
                                {
                                    ControlToolkit.InvokeIfNeeded(this, delegate()
                                    {
                                        if (drawDoc.ActivePage != null)
                                        {
                                            contr.Log.AddApplicationRecord("Changed active page", true);
                                            if (!fromTree)
                                            {
                                                docTreeView.SelectedNode = docTreeView.Nodes[drawDoc.ID].Nodes[drawDoc.ActivePage.ID];
                                            }
                                            contr.UpdateForm(this);
                                            statusNumberLabel.Text = GetInfo();
                                            contr.Send(new PacketItem[] {new PacketItem(PipeCommand.PACKET, PacketCommand.PACKET_NORMAL, DateTime.Now,
                                                new object[] {new ActionRecord(drawDoc.ID, drawDoc.ActivePage.ID, DateTime.Now, new ActionCommand[] {
									                ActionCommand.Activate, ActionCommand.Page}, null)})}, true);
                                            ToolkitLib.Toolkit.FlushMemory();
                                        }
                                    });
                                };
                                // The form is shown only after every handler is attached, so any
                                // event raised by showing it is already handled.
                                form.Show(dockPanel);
                                this.Refresh();
                                dockPanel.Refresh();
                                ToolkitLib.Toolkit.FlushMemory();
                            }
                            else if (ae.State == ApplicationState.MovedDoc)
                            {
                                // A moved document's node is rebuilt at the document's new index
                                // in Application.Documents, with its page nodes recreated,
                                // expanded and selected. This keeps the tree order the same as the
                                // document list.
                                DrawDoc drawDoc = doc as DrawDoc;
                                docTreeView.Nodes.RemoveByKey(drawDoc.ID);
                                TreeNode docNode = docTreeView.Nodes.Insert(contr.Application.Documents.IndexOf(drawDoc), drawDoc.ID, drawDoc.Name);
                                docNode.Name = drawDoc.ID;
                                docNode.ImageIndex = docNode.SelectedImageIndex = docNode.StateImageIndex = 0;
                                for (int i = 0; i < drawDoc.Pages.Count; i++)
                                {
                                    TreeNode pageNode = docNode.Nodes.Add(drawDoc.Pages[i].ID, (i + 1).ToString());
                                    pageNode.Name = drawDoc.Pages[i].ID;
                                    pageNode.SelectedImageIndex = pageNode.StateImageIndex = pageNode.ImageIndex = 1;
                                }
                                docNode.Expand();
                                docTreeView.SelectedNode = docNode;
                                statusNumberLabel.Text = GetInfo();
                            }
                            else if (ae.State == ApplicationState.RemovedDoc)
                            {
                                DrawDoc drawDoc = doc as DrawDoc;
                                // Documents that are not loaded are skipped, so their node, child
                                // form and ForeignDocs entry stay in place.
                                if (!drawDoc.IsLoaded)
                                {
                                    continue;
                                }
                                contr.Log.AddApplicationRecord("Remove document", true);
                                statusNumberLabel.Text = "";
                                contr.Log.AddAction(new ActionRecord(drawDoc.ID, string.Empty, DateTime.Now, new ActionCommand[] {
                                    ActionCommand.Close, ActionCommand.Document}, null), true);
                                docTreeView.Nodes.RemoveByKey(drawDoc.ID);
                                contr.ForeignDocs.Remove(drawDoc.ID);
                                contr.ChildForms.Remove(drawDoc);
                                // The document is disposed only after its node, foreign flag and
                                // child form have been removed.
                                drawDoc.Dispose();
                                // When the last document is gone, the preview and thumbnail panel
                                // are cleared and the tool is reset to Hand with no draw tool. The
                                // MouseEnter handler above reacts to that null tool on the next
                                // entry.
                                if (contr.Application.Documents.Count == 0)
                                {
                                    UpdateDrawParams();
                                    thumbPanel.Document = null;
                                    picBoxSlidePreview.Visible = false;
                                    contr.Options.GUIOptions.ToolMode = ToolMode.Hand;
                                    contr.Options.GUIOptions.DrawTool = null;
                                    this.Refresh();
                                }
                                contr.UpdateForm(this);
                                ToolkitLib.Toolkit.FlushMemory();
                            }
                        }
                    }
                }
            };
            // Every locale change is logged and reapplied. The direct call below applies the
            // current locale once at start.
            contr.Options.LocaleOptions.LocaleChanged += delegate
            {
                contr.Log.AddApplicationRecord("Changed localization language", true);
                UpdateLocale();
            };
            UpdateLocale();
            contr.UpdateForm(this);
        }
        /// <summary>
		/// Возвр. инф. о редакторе
		/// </summary>
		private static string GetInfo()
		{
			// For the second of three documents, on slide 1 of 4 at 1024 by 768 with ViewScale
			// 1.255, this builds "Document 2 of 3     Slide 1 of 4     1024x768   125.5%". The
			// words come from the WORDS locale section, and the page size is rounded to whole
			// numbers. It returns "" when the active document is not a DrawDoc, and leaves off the
			// size and zoom part when there is no active page.
			Controller con = Controller.GetController();
			DrawDoc doc = con.Application.ActiveDocument as DrawDoc;
			if (doc == null)
				return "";
			return LocaleOptions.GetLocaleString("WORDS", "Document") + " " + (con.Application.ActiveDocIndex + 1) +
				" " + LocaleOptions.GetLocaleString("WORDS", "of") + " " + con.Application.Documents.Count + "     " +
				LocaleOptions.GetLocaleString("WORDS", "Slide") + " " +	(doc.ActivePageIndex + 1) +
				" "	+ LocaleOptions.GetLocaleString("WORDS", "of") + " " + doc.Pages.Count + (doc.ActivePage == null ? "" : "     " +
					Math.Round(doc.ActivePage.Width) + "x" + Math.Round(doc.ActivePage.Height) + "   " + (doc.ActivePage.ViewScale * 100) + "%");
        }
        /// <summary>
        /// Selects which documents a close operation covers.
        /// </summary>
        private enum CloseType
        {
            Close,
            CloseAll,
            CloseAllButThis,
        }
        /// <summary>
        /// Gives the position of a slide operation relative to the current slide, or all slides.
        /// </summary>
        private enum LocationType
        {
            Before,
            After,
            First,
            Last,
            Current,
            All
        }
        /// <summary>
        /// Gives the source of a new or replacing slide, in the same order as the groups of the
        /// Slide insert menu.
        /// </summary>
        private enum ObjectType
        {
            Blank,
            Existing,
            Web,
            SnapShot,
            Capturing
        }
        #endregion
        /// <summary>
        /// Signature for an operation applied to given pages of a document at a LocationType
        /// position.
        /// </summary>
        private delegate void DoObjects(DrawDoc doc, LocationType type, DrawPage[] pages);
        #region SlideShowPanel

        /// <summary>
        /// A panel whose own background fill is suppressed by ControlStyles.Opaque and whose window
        /// carries WS_EX_TRANSPARENT, so sibling windows beneath it show through.
        /// </summary>
        private sealed class SlideShowPanel : Panel
        {
            public SlideShowPanel() : base()
            {
                SetStyle(ControlStyles.SupportsTransparentBackColor, true);
                SetStyle(ControlStyles.Opaque, true);
                this.BackColor = Color.Transparent;
            }
            protected override CreateParams CreateParams
            {
                get
                {
                    CreateParams param = base.CreateParams;
                    // The extended style has to be set through CreateParams because Windows
                    // applies it when the window handle is created.
                    param.ExStyle |= (int)WinAPI.ExtendedWindowStyles.WS_EX_TRANSPARENT;
                    return param;
                }
            }
        }
        #endregion
    }
}
