/*
 * Builds the board's dockable tool windows and keeps the document tree and toolbar controls in
 * step with the controller's documents and options. The tree shows documents at level 0 and their
 * pages at level 1; node names are the keys into Documents and Pages, and its handlers push
 * selections into the active document, active page and selected page indices. ItemDrag fills the
 * shared dragPages field and DragDrop reads it to copy pages, reorder pages or move a whole
 * document. The Update methods start from the drawing options and let selected objects override
 * them in pointer mode.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using DocOrg;
using DrawLib;
using ScanLib;
using ToolkitLib;

using WeifenLuo.WinFormsUI.Docking;

namespace TalsaRa
{
	public sealed partial class VirtualBoard : Form
	{
		#region AddControls
		/// <summary>
		/// Order counts for docked controls: WinForms lays out docking starting from the last
		/// control added, so the strips claim their edges before dockPanel gets the area that is
		/// left.
		/// </summary>
		void AddControls ()
		{
			Controls.Add (dockPanel);
			Controls.Add (toolStrip);
			Controls.Add (menuStrip);
			Controls.Add (statusStrip);
		}
		#endregion

		/// <summary>
		/// keys lists the modifier that means toggle, and ModifierKeys must equal one entry
		/// exactly, so Ctrl+Shift does not match {Control}. With isDeselect and that modifier, a
		/// node that is already selected is dropped from the selection; otherwise the node becomes
		/// the only selection (no modifier) or joins it (modifier).
		/// </summary>
		void TreeSelect (TreeNode node, Keys[] keys, bool isDeselect, bool byKeyboard)
        {
            Controller controller = Controller.GetController ();
            if (isDeselect && keys.Contains (ModifierKeys) && docTreeView.SelectedNodes.Contains (node)) {
                // Deselection needs at least two selected nodes, so the last selected node can
                // never be removed this way.
                if (docTreeView.SelectedNodes.Count > 1) {
                    // On keyboard moves the node to drop is the tree's current SelectedNode; on
                    // mouse clicks it is the clicked node.
                    TreeNode tmpNode = byKeyboard ? docTreeView.SelectedNode : node;
                    docTreeView.SelectedNodes.Remove (tmpNode);
                    // Page nodes also carry a page index in their document's SelectedPageIndices,
                    // which has to lose that index too or the document would still treat the page
                    // as selected.
                    if (tmpNode.Level == 1) {
                        DrawDoc doc = controller.Application.Documents[tmpNode.Parent.Name] as DrawDoc;
                        doc.SelectedPageIndices.Remove (doc.Pages.IndexOf (doc.Pages [tmpNode.Name]));
                    }
                }
            } else {
                // With the modifier held but isDeselect false, as on a right click, the node is
                // added even when it is already selected.
                if (!keys.Contains (ModifierKeys))
                    docTreeView.SelectedNode = node;
                else
                    docTreeView.SelectedNodes.Add (node);
            }
        }
		
		void InitTreeView ()
        {
			docTreeView = new NetTreeView ();
			docTreeView.AllowDrop = true;
			docTreeView.MultiSelect = true;
			docTreeView.Dock = DockStyle.Fill;
			docTreeView.BorderStyle = BorderStyle.FixedSingle;
			docTreeView.ShowPlusMinus = true;
			docTreeView.Scrollable = true;
			docTreeView.ShowNodeToolTips = true;
			
			// The two bitmaps get image indices 0 and 1 in the order they are added here.
			docTreeView.ImageList = new ImageList ();
			docTreeView.ImageList.Images.AddRange (new[] {
				Toolkit.GetBitmapResource (ProgramInfo.AssemblyName + ".Resources.Document.png"),
				Toolkit.GetBitmapResource (ProgramInfo.AssemblyName + ".Resources.Image.png")});

            #region docTreeView.SelectedNodeChanged

            // Turns a tree selection into model state: a document node makes that document active,
            // and a page node makes its parent document active and then either sets the active
            // page (single selection) or adds the page's index to the selected indices
            // (multi-selection).
            docTreeView.SelectedNodeChanged += (sender, e) => {
                // fromTree is true only while this handler changes the model and drops back to
                // false at its end.
                fromTree = true;
                Controller controller = Controller.GetController ();
                TreeNode node = docTreeView.SelectedNode;
                if (node.Level == 0)
                    controller.Application.ActiveDocument = controller.Application.Documents [node.Name];
                else if (node.Level == 1) {
                    DrawDoc doc = controller.Application.Documents [node.Parent.Name] as DrawDoc;
                    controller.Application.ActiveDocument = doc;
                    if (docTreeView.SelectedNodes.Count == 1) {
                        doc.ActivePage = doc.Pages [node.Name];
                    } else{
                        doc.SelectedPageIndices.Add (doc.Pages.IndexOf (doc.Pages [node.Name]));
                    }
                }
                fromTree = false;
            };
            #endregion
			#region docTreeView.AfterSelect
			// Keyboard selection uses Shift as the toggle modifier and runs the deselect path with
			// byKeyboard set, then takes focus back if the tree lost it. UpdateSelection runs for
			// both keyboard and mouse selections.
			docTreeView.AfterSelect += (sender, e) => {
                if (e.Action == TreeViewAction.ByKeyboard) {
                    TreeSelect (e.Node, new[]{Keys.Shift}, true, true);
                    if (!docTreeView.Focused)
						docTreeView.Focus ();
                }
                docTreeView.UpdateSelection ();
            };
			#endregion
			#region docTreeView.NodeMouseClick
			// A left click with Control toggles the clicked node; a right click only selects or
			// adds it, so the node under the context menu is always part of the selection.
			docTreeView.NodeMouseClick += (sender, e) => {
                if (e.Button == MouseButtons.Left) {
                    TreeSelect (e.Node, new[]{Keys.Control}, true, false);
                } else if (e.Button == MouseButtons.Right) {
                    TreeSelect (e.Node, new[]{Keys.Control}, false, false);

                    // The menu depends on the level: level 0 gets the document menu, level 1 the
                    // page menu, and other levels get none.
                    if (e.Node.Level == 0)
                        Toolkit.CreateDrawDocContextMenu().Show (docTreeView, e.Location);
                    else if (e.Node.Level == 1)
                        Toolkit.CreateDrawPageContextMenu ().Show (docTreeView, e.Location);
                }
            };
			#endregion
			#region docTreeView.AfterLabelEdit
			// e.Label is null when the edit is cancelled or the text was not changed, so only a
			// real new label renames the document whose key is the node's Name.
			docTreeView.AfterLabelEdit += (sender, e) => {
                if (!e.CancelEdit && e.Label != null) {
                    Controller controller = Controller.GetController ();
					controller.Application.Documents [e.Node.Name].Name = e.Label;
                }
                // LabelEdit is switched off after every edit, so the only way to start another one
                // is F2 through the KeyDown handler.
                docTreeView.LabelEdit = false;
            };
			#endregion
			#region docTreeView.KeyDown
			// F2 allows renaming only document nodes, and only when the document's owner equals
			// the controller's owner.
			docTreeView.KeyDown += (sender, e) => {
                Controller controller = Controller.GetController ();
                switch (e.KeyCode) {
                case Keys.F2:
                    TreeNode node = docTreeView.SelectedNode;
                    if (node.Level == 0) {
                        Document doc = controller.Application.Documents [node.Name];
                        if (doc.Owner.Equals (controller.Owner)) {
                            docTreeView.LabelEdit = true;
                            node.BeginEdit ();
                        }
                    }
                    break;
                }
            };
			#endregion
			#region docTreeView.ItemDrag
			// Unless exactly Control is held, the dragged node replaces the whole selection. Every
			// selected node adds its document's ID to paths, once per node, so IDs can repeat.
			docTreeView.ItemDrag += (sender, e) => {
                Controller controller = Controller.GetController ();
                if (ModifierKeys != Keys.Control)
                    docTreeView.SelectedNodes.Clear ();
                docTreeView.SelectedNodes.Add ((TreeNode)e.Item);

                List<string> paths = new List<string> ();

				// A document node contributes all of its pages and a page node only its own;
				// Contains keeps a page from being added twice when both a document and one of its
				// pages are selected.
				dragPages = new List<DrawPage>();
                // Stays true only when no page node is selected, in which case the drag moves
                // whole documents.
                bool isOneDoc = true;
                foreach (TreeNode node in docTreeView.SelectedNodes) {
                    if (node.Level == 0) {
                        DrawDoc doc = controller.Application.Documents [node.Name] as DrawDoc;
						foreach (DrawPage pg in doc.Pages) {
							if (!dragPages.Contains (pg)) {
								dragPages.Add (pg);
							}
						}
                        paths.Add (doc.ID);
                    } else if (node.Level == 1) {
                        isOneDoc = false;
                        DrawDoc doc = controller.Application.Documents [node.Parent.Name] as DrawDoc;
						DrawPage pg = doc.Pages [node.Name];
						if (!dragPages.Contains (pg)) {
							dragPages.Add (pg);
						}
                        paths.Add (doc.ID);
                    }
                }

				// A null dragPages is the signal to DragDrop that whole documents, not pages, are
				// being dragged.
				if (isOneDoc) {
					dragPages = null;
				}

                if (paths.Count > 0)
					docTreeView.DoDragDrop (paths.ToArray (), (DragDropEffects.Copy) | (DragDropEffects.Move));
            };
			#endregion
			#region docTreeView.DragEnter
			// Both DragEnter and DragOver always report Copy, whatever the source allows.
			docTreeView.DragEnter += (sender, e) => {
                e.Effect = DragDropEffects.Copy;
            };
			#endregion
			#region docTreeView.DragOver
			docTreeView.DragOver += (sender, e) => {
                e.Effect = DragDropEffects.Copy;
            };
			#endregion
			#region docTreeView.DragDrop
			// The drop point comes in screen coordinates and is turned into client coordinates to
			// find the node under it; paths holds the IDs written by ItemDrag.
			docTreeView.DragDrop += (sender, e) => {
                Controller controller = Controller.GetController ();
                TreeNode dragOverNode = docTreeView.GetNodeAt (docTreeView.PointToClient (new Point (e.X, e.Y)));
                if (dragOverNode != null) {
                    int index = dragOverNode.Index;
                    string[] paths = (string[])e.Data.GetData (typeof(string[]));
                    if (dragOverNode.Level == 0) {
						DrawDoc doc = controller.Application.Documents [dragOverNode.Name] as DrawDoc;
						// Dropping on a document node does nothing when that document is one of
						// the drag sources.
						if (!paths.Contains (doc.ID)) {
							if (dragPages != null) {
								// Each page is replaced in the list by its Clone result before
								// insertion, so the pages added to the target are not the page
								// objects still held by the source document.
								for (int i = 0; i < dragPages.Count; ++i) {
									dragPages [i] = dragPages [i].Clone();
								}
								doc.Pages.AddRange (dragPages);
							} else {
								// For a document drag only the first ID in paths is used, and it
								// goes to Documents.Move with the target node's index.
								DrawDoc drDoc = controller.Application.Documents [paths[0]] as DrawDoc;
								controller.Application.Documents.Move (index, drDoc);
							}
						}
                    } else if (dragOverNode.Level == 1 && dragPages != null) {
                        DrawDoc doc = controller.Application.Documents [dragOverNode.Parent.Name] as DrawDoc;
						// The reorder branch below is taken whenever the target page's document is
						// among the drag sources.
						if (!paths.Contains (doc.ID)) {
							for (int i = 0; i < dragPages.Count; ++i) {
								dragPages [i] = dragPages [i].Clone();
							}
							doc.Pages.InsertRange (index, dragPages);
						} else {
							// The pages go where the target page stays: after it when some come from above it, as one page does, else before it
							int end = doc.Pages.Take (index).Any (dragPages.Contains) ? index + 1 : index;
							// at counts the non-dragged pages ahead of the insertion point. Pages
							// A B C D E, B dropped on D (index 3): A B C holds B, so end is 4, at
							// counts A C D as 3, and after removing B, A C D E becomes A C D B E.
							// D dropped on B (index 1): end is 1, at is 1, giving A D B C E.
							int at = doc.Pages.Take (end).Count (pg => !dragPages.Contains (pg));
							foreach (DrawPage pg in dragPages) {
								// Removing first and inserting at the recounted position keeps
								// each dragged page in the document once.
								doc.Pages.Remove (pg);
							}
							doc.Pages.InsertRange (at, dragPages);
						}
                    }
                } else {
                    // A drop on empty tree space sends the dragged pages to the end of the first
                    // source document, or moves the first dragged document to the end of the
                    // document list.
                    List<string> paths = new List<string> ((string[])e.Data.GetData (typeof(string[])));
					if (dragPages != null) {
						DrawDoc doc = controller.Application.Documents [paths [0]] as DrawDoc;
						// A document with a single page is left as it is.
						if (doc.Pages.Count > 1) {
							foreach (DrawPage pg in dragPages) {
								doc.Pages.Remove (pg);
							}
							doc.Pages.InsertRange (doc.Pages.Count, dragPages);
						}
					} else {
						DrawDoc drDoc = controller.Application.Documents [paths[0]] as DrawDoc;
						controller.Application.Documents.Move (controller.Application.Documents.Count, drDoc);
					}
                }
            };
			#endregion
		}
		#region ShowExplorerWindow
		/// <summary>
		/// The window is built only when explorerWindow is null; its VisibleChanged handler keeps
		/// the View menu check and the saved ExplorerPanelVisible option equal to the dock
		/// handler's hidden state, and every call saves the options again.
		/// </summary>
		void ShowExplorerWindow (bool isShow)
		{
			Controller contr = Controller.GetController ();
			if (explorerWindow == null) {
				explorerWindow = new ThumbnailToolWindow () {
					Text = "Explorer"};
				explorerWindow.VisibleChanged += (sender, e) => {
					if (explorerWindow.DockHandler != null) {
						Commands.ViewExplorerPanel.Checked = !explorerWindow.DockHandler.IsHidden;
						contr.Options.GUIOptions.ExplorerPanelVisible = Commands.ViewExplorerPanel.Checked;
						contr.Options.GUIOptions.Save ();
					}
				};
                // The tree is created here, once, when the explorer window itself is first built.
                InitTreeView ();
                explorerWindow.Controls.AddRange (new Control[]{docTreeView});
				explorerWindow.Show (dockPanel);
				// CreateDockPane puts the window into a new pane docked on the left, visible only
				// when isShow is true.
				dockPanel.DockPaneFactory.CreateDockPane (explorerWindow, DockState.DockLeft, isShow);
			}
			
			if (isShow) {
                explorerWindow.Show (dockPanel);
			} else {
                explorerWindow.Hide ();
			}
			
			Commands.ViewExplorerPanel.Checked = isShow;
			contr.Options.GUIOptions.ExplorerPanelVisible = Commands.ViewExplorerPanel.Checked;
			contr.Options.GUIOptions.Save ();
		}
		#endregion
		#region ShowSlideWindow
		/// <summary>
		/// Works like the explorer window, but the window holds thumbPanel, and its visibility is
		/// saved as SlidePanelVisible.
		/// </summary>
		void ShowSlideWindow (bool isShow)
		{
			Controller contr = Controller.GetController ();
			if (thumbWindow == null) {
				thumbWindow = new ThumbnailToolWindow() {
					Text = "View"};
				thumbWindow.VisibleChanged += (object sender, EventArgs e) => {
					if (thumbWindow.DockHandler != null) {
						Commands.ViewSlidePanel.Checked = !thumbWindow.DockHandler.IsHidden;
						contr.Options.GUIOptions.SlidePanelVisible = Commands.ViewSlidePanel.Checked;
						contr.Options.GUIOptions.Save ();
					}
				};
				// When docked on the left or right, auto-hidden or not, the thumbnails stack
				// vertically; in any other dock state they run horizontally. Images are refreshed
				// after every size change.
				thumbWindow.SizeChanged += (sender, e) => {
					if (thumbWindow.DockState == DockState.DockLeft ||
					    thumbWindow.DockState == DockState.DockLeftAutoHide ||
					    thumbWindow.DockState == DockState.DockRight ||
					    thumbWindow.DockState == DockState.DockRightAutoHide) {
						thumbPanel.ViewMode = ThumbnailPanel.DirectionMode.Vertical;
					} else {
						thumbPanel.ViewMode = ThumbnailPanel.DirectionMode.Horizontal;
					}
					thumbPanel.UpdateImages ();
				};
				thumbWindow.Controls.Add (thumbPanel);
				thumbWindow.Show (dockPanel);
				dockPanel.DockPaneFactory.CreateDockPane (thumbWindow, DockState.DockLeft, isShow);
			}

			if (isShow) {
				thumbWindow.Show (dockPanel);
			} else {
				thumbWindow.Hide ();
			}

			Commands.ViewSlidePanel.Checked = isShow;
			contr.Options.GUIOptions.SlidePanelVisible = Commands.ViewSlidePanel.Checked;
			contr.Options.GUIOptions.Save ();
		}
		#endregion
		#region ShowPaintWindow
		/// <summary>
		/// Unlike the other two windows, a disposed paint window is built again, and it docks on
		/// the right with paintToolStrip filling it.
		/// </summary>
		void ShowPaintWindow (bool isShow)
		{
			Controller contr = Controller.GetController ();
			if (paintWindow == null || paintWindow.IsDisposed) {
				paintWindow = new PaintToolWindow () {
					Text = "Tools"};
				paintWindow.VisibleChanged += (object sender, EventArgs e) => {
					if (paintWindow.DockHandler != null) {
						Commands.ViewPaintPanel.Checked = !paintWindow.DockHandler.IsHidden;
						contr.Options.GUIOptions.PaintToolPanelVisible = Commands.ViewPaintPanel.Checked;
						contr.Options.GUIOptions.Save ();
					}
				};
				// 0.183 is below 1, so the dock library takes it as a share of the dock panel's
				// size, not as pixels.
				paintWindow.AutoHidePortion = 0.183;
				paintToolStrip.Dock = DockStyle.Fill;
				paintWindow.Controls.Add (paintToolStrip);
				paintWindow.ShowHint = DockState.DockRight;
				paintWindow.Show (dockPanel);
				dockPanel.DockPaneFactory.CreateDockPane (paintWindow, DockState.DockRight, isShow);
			}

			if (isShow) {
				paintWindow.Show (dockPanel);
				// The right dock portion is set again on each show, so the width goes back to the
				// same share every time the window is shown.
				paintWindow.DockPanel.DockRightPortion = 0.183;
			} else {
				paintWindow.Hide ();
			}

			Commands.ViewPaintPanel.Checked = isShow;
			contr.Options.GUIOptions.PaintToolPanelVisible = Commands.ViewPaintPanel.Checked;
			contr.Options.GUIOptions.Save ();
		}
		#endregion

		/// <summary>
		/// isZoomChanged is true only while this method sets the track bar.
		/// </summary>
		void UpdateZoom (int value)
		{
            isZoomChanged = true;
			// A value below the track bar's Minimum is raised to it; for example, if Minimum were
			// 10, 5 would become 10.
			zoomTrackBar.Value = value < zoomTrackBar.Minimum ? zoomTrackBar.Minimum : value;
            isZoomChanged = false;
		}

        #region UpdateDashStyle
        /// <summary>
        /// isUpdateDashStyle is true only while the combo box is being set here.
        /// </summary>
        void UpdateDashStyle()
        {
            isUpdateDashStyle = true;
            Controller controller = Controller.GetController();
            dashStyleCombo.SelectedItem = controller.Options.DrawOptions.DashStyle;
            // Documents.Count is checked before the cast so that ActiveDocument is read only while
            // some document is open.
            if (controller.Options.GUIOptions.ToolMode == ToolMode.Pointer && controller.Application.Documents.Count > 0 && (controller.Application.ActiveDocument as DrawDoc).ActivePage != null)
            {
                // Each selected object overwrites the choice, so the last selected object's dash
                // style wins, and with nothing selected the options value stays.
                foreach (DrawObject drObj in (controller.Application.ActiveDocument as DrawDoc).ActivePage.SelectedObjects)
                {
                    dashStyleCombo.SelectedItem = drObj.Pen.DashStyle;
                }
            }
            isUpdateDashStyle = false;
        }
        #endregion
		#region UpdateFont
		void UpdateFont ()
		{
			Controller controller = Controller.GetController ();
			// The label has the form "name, size pt", for example "Arial, 12 pt" for a 12-point
			// Arial font.
			fontButton.Text = controller.Options.DrawOptions.Font.Name +
				", " + controller.Options.DrawOptions.Font.Size + " pt";
			if (controller.Options.GUIOptions.ToolMode == ToolMode.Pointer && controller.Application.Documents.Count > 0 && (controller.Application.ActiveDocument as DrawDoc).ActivePage != null) {
				foreach (DrawObject drObj in (controller.Application.ActiveDocument as DrawDoc).ActivePage.SelectedObjects) {
					// Only DrawString objects have a font; the last selected text object decides
					// the label, and other selected objects leave it unchanged.
					if (drObj is DrawString)
						fontButton.Text = (drObj as DrawString).Font.Name + ", " + (drObj as DrawString).Font.Size + " pt";
				}
			}
		}
		#endregion
		#region UpdateBackColor
		/// <summary>
		/// Nothing changes while no document is open. An active document with pages shows its
		/// active page's back color; one with no pages shows the default slide color.
		/// </summary>
		void UpdateBackColor ()
		{
			Controller controller = Controller.GetController ();
			if (controller.Application.Documents.Count > 0) {
				DrawDoc doc = controller.Application.ActiveDocument as DrawDoc;
				if (doc.Pages.Count > 0)
					slideColorButton.BackColor = doc.ActivePage.BackColor;
				else
					slideColorButton.BackColor = controller.Options.SlideOptions.SlideBackColor;
				// The button is enabled only when the controller's owner equals the document's
				// owner.
				slideColorButton.Enabled = controller.Owner.Equals (doc.Owner) ? true : false;
			}
		}
		#endregion
		#region UpdateColor
		void UpdateColor ()
		{
			Controller controller = Controller.GetController ();
			colorButton.BackColor = controller.Options.DrawOptions.Color;
			if (controller.Options.GUIOptions.ToolMode == ToolMode.Pointer && controller.Application.Documents.Count > 0 && (controller.Application.ActiveDocument as DrawDoc).ActivePage != null) {
				foreach (DrawObject drObj in (controller.Application.ActiveDocument as DrawDoc).ActivePage.SelectedObjects) {
					// The last selected object's pen color wins.
					colorButton.BackColor = drObj.Pen.Color;
				}
			}
		}
		#endregion
		#region UpdatePenWidth
		void UpdatePenWidth ()
		{
            // isUpdateWidth is true only while the width control is being set here.
            isUpdateWidth = true;
			Controller controller = Controller.GetController ();
			widthUpDown.Value = controller.Options.DrawOptions.Width;
			if (controller.Options.GUIOptions.ToolMode == ToolMode.Pointer && controller.Application.Documents.Count > 0 && (controller.Application.ActiveDocument as DrawDoc).ActivePage != null) {
				foreach (DrawObject drObj in (controller.Application.ActiveDocument as DrawDoc).ActivePage.SelectedObjects) {
					// The pen width is cast to int, so a fractional width is truncated, for
					// example 2.7 shows as 2.
					widthUpDown.Value = (int)drObj.Pen.Width;
                }
			}
            isUpdateWidth = false;
		}
		#endregion
		#region UpdateFilled
		void UpdateFilled ()
		{
            isUpdateFilled = true;
			Controller controller = Controller.GetController ();
			fillCheckBox.Checked = controller.Options.DrawOptions.IsFillFigure;
			if (controller.Options.GUIOptions.ToolMode == ToolMode.Pointer && controller.Application.Documents.Count > 0 && (controller.Application.ActiveDocument as DrawDoc).ActivePage != null) {
				foreach (DrawObject drObj in (controller.Application.ActiveDocument as DrawDoc).ActivePage.SelectedObjects) {
					// Any filled selected object turns the box on; when none is filled the box
					// keeps the option value, so a true option is not cleared.
					if (drObj.Filled) {
						fillCheckBox.Checked = true;
						break;
					}
				}
			}
            isUpdateFilled = false;
		}
		#endregion
	}
}
