/*
 * Connects every command item on the main form to its action: each Click handler checks the
 * display mode, writes an application record to the controller's log, and then works on the active
 * document, its pages, the clipboard or the options. File, view, window, help and settings-form
 * commands do nothing during a slide show. Edit and slide-editing commands run during a slide show
 * only when slide-show editing is enabled. Tool, zoom, navigation and rendering-mode commands have
 * no such check. Most handlers pass any exception to a new DalvetoException instead of letting it
 * leave the handler. Each call to InitCommandEvents adds another handler to every item, so running
 * it twice makes each click act twice.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using ConfigOrg;
using DocOrg;
using DrawLib;
using ToolkitLib;

namespace TalsaRa {
	public sealed partial class VirtualBoard: Form {
		/// <summary>
		/// Subscribes one anonymous handler to each command item and ends by calling
		/// InitCommandsEvents. The handlers share no state except the controller reference captured
		/// below and the form's own fields and dialogs.
		/// </summary>
		private void InitCommandEvents() {
			// Every handler below closes over this one reference, so they all read the same
			// Options, Log, Application and Loaders objects when they run. A few handlers call
			// GetController again instead of using this reference.
			Controller contr = Controller.GetController();
			// file
			Commands.FileNew.Click += delegate(object sender, EventArgs e) {
				try {
					// File commands return at once in slide-show mode, whatever the slide-show
					// editing setting is.
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					// The document is built and added inside InvokeIfNeeded, so both the creation
					// and the Documents.Add call go through that helper instead of running
					// directly on the calling thread.
					this.InvokeIfNeeded(delegate {
						contr.Log.AddApplicationRecord("Create new document", true);
						// The new document takes its slide size and background colour from
						// SlideOptions, so changing those options affects only documents created
						// afterwards.
						var doc = new DrawDoc(contr.Options.SlideOptions.BlankSlideSize,
							contr.Options.SlideOptions.SlideBackColor);
						doc.Owner = contr.Owner;
						// Load runs before the document joins the Documents collection, so
						// anything reacting to the addition sees a document that is already
						// loaded.
						doc.Load();
						contr.Application.Documents.Add(doc);
					});
				}
				catch(Exception ex) {
					// The wrapper object is created and then discarded. Whatever handling
					// DalvetoException does takes place in its constructor, and the click handler
					// then returns normally.
					new DalvetoException(ex);
				} };
			Commands.FileOpenFile.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Open file(s)", true);
					// Nothing is recorded or loaded if the dialog is cancelled. On OK, the paths
					// go into the history before the loader runs, so a load that later throws
					// still leaves them in the history.
					if(openFileDialog.ShowDialog() == DialogResult.OK) {
						string[] fileNames = openFileDialog.FileNames;
						if(contr.Options.GeneralOptions.MakeHistory)
							foreach(string f in fileNames)
								contr.History.Add(f);
						// Loaders is indexed by content type. The files loader gets the whole
						// selection together with the OpenSelectOrder option, false and null. The
						// directory, web and WIA commands use other entries of the same table.
						contr.Loaders[ContentType.Files].Load(fileNames,
							contr.Options.GeneralOptions.OpenSelectOrder, false, null);
					}
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.FileOpenDir.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Open directory", true);
					if(folderDialog.ShowDialog() == DialogResult.OK) {
						if(contr.Options.GeneralOptions.MakeHistory)
							contr.History.Add(folderDialog.SelectedPath);
						// The directory loader is called through a different overload, with the
						// chosen folder path and false.
						contr.Loaders[ContentType.Directory].Load(folderDialog.SelectedPath, false);
					}
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.FileOpenWeb.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Open file from web", true);
					// The using block disposes the web dialog after it closes, whatever the
					// result.
					using(WebDialog dialog = new WebDialog()) {
						if(dialog.ShowDialog() == DialogResult.OK) {
							Uri uri = dialog.Uri;
							// A dialog closed with OK but without a Uri does nothing, and nothing
							// is added to the history.
							if(uri != null) {
								if(contr.Options.GeneralOptions.MakeHistory)
									contr.History.Add(uri.ToString());
								// The single Uri is wrapped in a one-element array, so the same
								// multi-item Load signature as the files loader can be used.
								contr.Loaders[ContentType.Uris].Load(new Uri[] { uri },
									contr.Options.GeneralOptions.OpenSelectOrder, false, null);
							}
						}
					}
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.FileOpenWIA.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Open file(s)", true);
					(contr.Loaders[ContentType.WIA] as WIALoader).Load();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.FileClose.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					Controller.GetController().Log.AddApplicationRecord("Close current document", true);
					// All three close commands go through CloseDoc. Only the CloseType differs:
					// the current document, all documents, or all but the current one. Each passes
					// true as the second argument.
					CloseDoc(CloseType.Close, true);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.FileCloseAll.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					Controller.GetController().Log.AddApplicationRecord("Close all documents", true);
					CloseDoc(CloseType.CloseAll, true);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.FileCloseAllButThisOne.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					Controller.GetController().Log.AddApplicationRecord("Close all documents but this one", true);
					CloseDoc(CloseType.CloseAllButThis, true);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.FileSave.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Save current document", true);
					// Save and Save As both act on ActiveDocument, as read at the moment of the
					// click.
					SaveDoc(contr.Application.ActiveDocument);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.FileSaveAs.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Save as current document", true);
					SaveDocAs(contr.Application.ActiveDocument);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.FileSaveAll.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Save all documents", true);
					// Each open document is passed to SaveDoc in collection order. An exception
					// from one document ends the loop, and the remaining documents are not saved.
					foreach(Document doc in contr.Application.Documents)
						SaveDoc(doc);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.FilePageSetup.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Page setup", true);
					// The dialog edits the active document's page settings. Only when it returns
					// OK are the chosen settings written back as that document's defaults.
					pageSetupDialog.Document = contr.Application.ActiveDocument;
					if(pageSetupDialog.ShowDialog() == DialogResult.OK) {
						contr.Application.ActiveDocument.DefaultPageSettings = pageSetupDialog.PageSettings;
					}
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.FilePrintPreview.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Print preview", true);
					Document doc = contr.Application.ActiveDocument;
					// The page count is refreshed first because the grid size below is derived
					// from PrinterSettings.MaximumPage.
					doc.CalculateMaximumPage();
					printPreviewDialog.Text = "Print Preview";
					printPreviewDialog.Document = doc;
					printPreviewDialog.PrintPreviewControl.UseAntiAlias = true;
					// The rows are the integer square root of the page count, and the columns are
					// enough to hold the rest. For example, 5 pages gives 2 rows and ceil(5/2) = 3
					// columns, and 10 pages gives 3 rows and 4 columns.
					int pr = (int)Math.Sqrt(doc.PrinterSettings.MaximumPage);
					printPreviewDialog.PrintPreviewControl.Rows = pr;
					printPreviewDialog.PrintPreviewControl.Columns =
						(int)Math.Ceiling(doc.PrinterSettings.MaximumPage / (double)pr);
					DialogResult result = printPreviewDialog.ShowDialog();
					// Mono's preview leaves its preview controller on the document (and its print dialog a status one,
					// which the preview then keeps): hand the document back with a plain one after each.
					doc.PrintController = new System.Drawing.Printing.StandardPrintController();
					// Memory is flushed only for the OK or Cancel results. Any other dialog result
					// leaves it untouched.
					if(result == DialogResult.OK || result == DialogResult.Cancel)
						ToolkitLib.Toolkit.FlushMemory();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.FilePrint.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Print document", true);
					Document doc = contr.Application.ActiveDocument;
					// The page count is recalculated before the dialog opens, so its page range
					// matches the document's current pages.
					doc.CalculateMaximumPage();
					printDialog.Document = doc;
					// The copy count is reset to 1 on every open and collation is switched on. A
					// copy count chosen in an earlier print is therefore not offered again.
					printDialog.Document.PrinterSettings.Copies = 1;
					// The dialog's print-to-file box starts from the document's own
					// PrinterSettings.PrintToFile value.
					printDialog.PrintToFile = printDialog.Document.PrinterSettings.PrintToFile;
					printDialog.PrinterSettings.Collate = true;
					if(printDialog.ShowDialog() == DialogResult.OK) {
						// ActiveDocument is the same object as doc here, because the dialog is
						// modal. The print controller is then replaced, as after the preview, and
						// memory is flushed.
						contr.Application.ActiveDocument.Print();
						doc.PrintController = new System.Drawing.Printing.StandardPrintController();
						ToolkitLib.Toolkit.FlushMemory();
					}
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			// Exit has no slide-show check, so it also closes the form during a slide show.
			Commands.FileExit.Click += delegate {
				try {
					Controller.GetController().Log.AddApplicationRecord("Exit application", true);
					Close();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			// edit
			Commands.EditUndo.Click += delegate(object sender, EventArgs e) {
				// Unlike the file commands, edit commands still run during a slide show when
				// IsSlideShowEdit is true.
				if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
					!contr.Options.SlideOptions.IsSlideShowEdit)
					return;
				contr.Log.AddApplicationRecord("Edit-Undo", true);
				DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
				// Undo is keyed by the active document's ID and its active page's ID, so it acts
				// only on the history of the page currently shown. UpdateForm then refreshes the
				// form's state.
				contr.Log.Undo(doc.ID, doc.ActivePage.ID);
				contr.UpdateForm(this);
			};
			Commands.EditRedo.Click += delegate(object sender, EventArgs e) {
				if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
					!contr.Options.SlideOptions.IsSlideShowEdit)
					return;
				contr.Log.AddApplicationRecord("Edit-Redo", true);
				DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
				contr.Log.Redo(doc.ID, doc.ActivePage.ID);
				contr.UpdateForm(this);
			};
			Commands.EditCopy.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Edit-Copy", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					// In pointer mode the selected drawing objects are copied as objects. In any
					// other tool mode a picture of the page, or of its selected region, is copied
					// instead.
					if(contr.Options.GUIOptions.ToolMode == ToolMode.Pointer) {
						// Passing false to SetDataObject leaves the objects on the clipboard only
						// while the application runs. The paste handler reads them back through
						// the DrawObject[] format.
						Clipboard.SetDataObject(new DataObject(doc.ActivePage.SelectedObjects.ToArray()), false);
					} else {
						// A non-empty SelectedRegion limits the picture to that rectangle. An
						// empty one copies the whole active page.
						using(System.Drawing.Image image = (doc.ActivePage.SelectedRegion != System.Drawing.Rectangle.Empty) ?
							doc.ActivePage.ToImage(doc.ActivePage.SelectedRegion) : doc.ActivePage.ToImage()) {
							// The rendered image is disposed when the using block ends, so a new
							// Bitmap copy is placed on the clipboard. Passing true keeps the data
							// after the application exits.
							Clipboard.SetDataObject(new DataObject(new System.Drawing.Bitmap(image)), true);
						}
					}
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.EditCut.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Edit-Cut", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					if(contr.Options.GUIOptions.ToolMode == ToolMode.Pointer) {
						DrawPage page = doc.ActivePage;
						Clipboard.SetDataObject(new DataObject(page.SelectedObjects.ToArray()), false);
						// Cut in pointer mode copies the selection and then deletes it through
						// DrawObjectActions. The current DrawTool must be a DrawPointerTool, since
						// its TempSelected list is passed along.
						DrawObjectActions.DeleteSelected(doc, page,
							(contr.Options.GUIOptions.DrawTool as DrawPointerTool).TempSelected);
					} else {
						using(System.Drawing.Image image = (doc.ActivePage.SelectedRegion != System.Drawing.Rectangle.Empty) ?
							doc.ActivePage.ToImage(doc.ActivePage.SelectedRegion) : doc.ActivePage.ToImage()) {
							Clipboard.SetDataObject(new DataObject(new System.Drawing.Bitmap(image)), true);
						}
						// With a selected region, only that rectangle is painted over with the
						// page's background colour. Without one, the same RemoveObject call used
						// by the "Remove current slide" command runs.
						if(doc.ActivePage.SelectedRegion != System.Drawing.Rectangle.Empty) {
							doc.ActivePage.Clear(doc.ActivePage.BackColor, doc.ActivePage.SelectedRegion);
						} else
							RemoveObject(LocationType.Current);
					}
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.EditPaste.Click += delegate(object sender, EventArgs e) {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Edit-Paste", true);
					// GetImage is tried first. If it does not yield a Bitmap, data stored under
					// the Bitmap type's full name is tried.
					System.Drawing.Bitmap clipImage = Clipboard.GetImage() as System.Drawing.Bitmap ?? Clipboard.GetData(typeof(System.Drawing.Bitmap).FullName) as System.Drawing.Bitmap;
					if(clipImage != null) {
						// With an open document, the image joins the active page as a DrawImage
						// and is recorded in the log. With none, a new document is created with
						// one page holding the image, and no action record is written.
						if(contr.Application.Documents.Count > 0) {
							DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
							DrawPage page = doc.ActivePage;
							DrawImage img = new DrawImage(clipImage);
							page.Objects.Add(img);
							// The record holds the document and page IDs, a timestamp, the Add and
							// Object commands, and an array with the added object. The undo and
							// redo commands look up this history by those IDs.
							contr.Log.AddAction(new ActionRecord(doc.ID, page.ID, DateTime.Now, new ActionCommand[] { ActionCommand.Add, ActionCommand.Object }, new object[] { new DrawObject[] { img } }), true);
						} else {
							// The parameterless constructor is used here, not the
							// slide-size-and-colour constructor used by File New. The page is
							// built directly from the pasted image.
							DrawDoc doc = new DrawDoc();
							doc.Owner = contr.Owner;
							doc.Pages.Add(new DrawPage(new DrawObject[] { new DrawImage(clipImage) }));
							doc.Load();
							contr.Application.Documents.Add(doc);
						}
					} else {
						// Only when no bitmap was found: a file drop list on the clipboard is
						// opened through the same loader and history path as File Open.
						if(Clipboard.ContainsFileDropList()) {
							System.Collections.Specialized.StringCollection files = Clipboard.GetFileDropList();
							string[] fileNames = new string[files.Count];
							// The StringCollection is copied into a plain array because the loader
							// and the history loop take string arrays and strings.
							files.CopyTo(fileNames, 0);
							if(contr.Options.GeneralOptions.MakeHistory)
								foreach(string s in fileNames)
									contr.History.Add(s);
							contr.Loaders[ContentType.Files].Load(fileNames, contr.Options.GeneralOptions.OpenSelectOrder,
								false, null);
						} else {
							System.Windows.Forms.IDataObject data = Clipboard.GetDataObject();
							// This is the object format written by Copy and Cut in pointer mode.
							// Any other clipboard content is ignored without a message.
							if(data != null && data.GetDataPresent(typeof(DrawObject[]))) {
								DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
								DrawPage page = doc.ActivePage;
								DrawObject[] objects = (DrawObject[])data.GetData(typeof(DrawObject[]));
								// All pasted objects are added in one call and logged as one
								// action, so a single undo covers the whole paste.
								page.Objects.AddRange(objects);
								contr.Log.AddAction(new ActionRecord(doc.ID, page.ID, DateTime.Now, new ActionCommand[] { ActionCommand.Add, ActionCommand.Object }, new object[] { objects }), true);
							}
						}
					}
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.EditClearClipboard.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Clear clipboard", true);
					// Clearing the clipboard has no slide-show check and needs no open document.
					Clipboard.Clear();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			// tools
			Commands.ToolsPointer.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select pointer tool", true);
					// Each tool item acts as a toggle. If the item reads as checked when the
					// handler runs, the mode drops back to Hand. Otherwise the item's own mode is
					// chosen. For example, clicking a checked Pen item sets Hand.
					contr.Options.GUIOptions.ToolMode = Commands.ToolsPointer.Checked ? ToolMode.Hand : ToolMode.Pointer;
					UpdateToolMode();
					// Only the pointer tool also calls UpdateForm after UpdateToolMode. The other
					// tool handlers stop after UpdateToolMode.
					contr.UpdateForm(this);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsPen.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select pen tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsPen.Checked ? ToolMode.Hand : ToolMode.Pen;
					UpdateToolMode();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsHighlighter.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select highlighter tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsHighlighter.Checked ?
						ToolMode.Hand : ToolMode.Highlighter;
					UpdateToolMode();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsEraser.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select eraser tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsEraser.Checked ? ToolMode.Hand : ToolMode.Eraser;
					UpdateToolMode();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsEraseAll.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Erase all", true);
					// Erase All calls UpdateToolMode without changing ToolMode, then deletes every
					// object on the active page through DrawObjectActions.DeleteAll.
					UpdateToolMode();
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					DrawObjectActions.DeleteAll(doc, doc.ActivePage);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsRegion.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select region tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsRegion.Checked ? ToolMode.Hand : ToolMode.Region;
					UpdateToolMode();
					// zeroing region coordinates
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					// The region is cleared only in the branch that has just selected Region mode,
					// so each new region selection starts from an empty rectangle. Turning the
					// tool off keeps the last region.
					if(!Commands.ToolsRegion.Checked)
						doc.Pages[doc.ActivePageIndex].SelectedRegion = System.Drawing.Rectangle.Empty;
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsText.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select text tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsText.Checked ? ToolMode.Hand : ToolMode.Text;
					UpdateToolMode();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsLine.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select line tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsLine.Checked ? ToolMode.Hand : ToolMode.Line;
					UpdateToolMode();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsLines.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select lines tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsLines.Checked ? ToolMode.Hand : ToolMode.Lines;
					UpdateToolMode();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsCurve.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select curve tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsCurve.Checked ? ToolMode.Hand : ToolMode.Curve;
					UpdateToolMode();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsBezier.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select bezier tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsBezier.Checked ? ToolMode.Hand : ToolMode.Bezier;
					UpdateToolMode();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsRectangle.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select rectangle tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsRectangle.Checked ?
						ToolMode.Hand : ToolMode.Rectangle;
					UpdateToolMode();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsEllipse.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select ellipse tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsEllipse.Checked ? ToolMode.Hand : ToolMode.Ellipse;
					UpdateToolMode();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsPicture.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select picture tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsPicture.Checked ? ToolMode.Hand : ToolMode.Picture;
					// A picture is chosen only when the toggle has just switched to Picture mode.
					// Switching back to Hand keeps the existing ToolPicture.
					if(contr.Options.GUIOptions.ToolMode == ToolMode.Picture) {
						// select is needed
						using(OpenFileDialog file = Toolkit.CreateOpenFileDialog("Open image", false)) {
							file.Filter = "Image files|*.bmp;*.dib;*.rle;*.jpeg2000;*.jre;*.jfif;*.jpg;*.jpeg;*.jpe;*" +
								".png;*.tiff;*.tif;*.gif;*.ico;*.exif;*.exf;*.emf;*.wmf;*.pcx";
							if(file.ShowDialog() == DialogResult.OK) { // load image
								// A copy: an image read from a stream needs the stream for its whole life.
								using(Stream fs = new FileStream(file.FileName, FileMode.Open,
									FileAccess.Read, FileShare.ReadWrite))
								using(System.Drawing.Image img = System.Drawing.Image.FromStream(fs))
									ToolPicture = new System.Drawing.Bitmap(img);
							} else { // make empty bitmap
								// If the file dialog is cancelled, the tool gets a 100 by 100 ARGB
								// bitmap filled with the current drawing colour.
								System.Drawing.Image img = new System.Drawing.Bitmap(100, 100,
									System.Drawing.Imaging.PixelFormat.Format32bppArgb);
								using(System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(img))
									gr.Clear(contr.Options.DrawOptions.Color);
								// This bitmap is not disposed here because ToolPicture keeps it.
								// Only the Graphics object used to fill it is disposed.
								ToolPicture = img;
							}
						}
					}
					// On the Picture path, UpdateToolMode runs only after ToolPicture has been
					// assigned, on both the loaded and the empty-bitmap branches.
					UpdateToolMode();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsZoomIn.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select zoom-in tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsZoomIn.Checked ? ToolMode.Hand : ToolMode.ZoomIn;
					UpdateToolMode();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsZoomOut.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select zoom-out tool", true);
					contr.Options.GUIOptions.ToolMode = Commands.ToolsZoomOut.Checked ? ToolMode.Hand : ToolMode.ZoomOut;
					UpdateToolMode();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsZoomNon.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select zoom non", true);
					(contr.Application.ActiveDocument as DrawDoc).ViewScale = 1.0f;
					UpdateZoom(100);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsObjectsSelectAll.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select all objects", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					DrawPage page = doc.ActivePage;
					page.SelectedObjects.Clear();
					// The selection is cleared before every object is added, so running Select All
					// twice does not list any object twice.
					page.SelectedObjects.AddRange(page.Objects);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsObjectsUnselectAll.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Unselect all objects", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					DrawPage page = doc.ActivePage;
					page.SelectedObjects.Clear();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsObjectsDelete.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Delete selected objects", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					DrawPage page = doc.ActivePage;
					// Delete, to-back, to-front and the rotations all pass the pointer tool's
					// TempSelected list along with the page. The current DrawTool must therefore
					// be a DrawPointerTool.
					DrawObjectActions.DeleteSelected(doc, page,
						(contr.Options.GUIOptions.DrawTool as DrawPointerTool).TempSelected);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsObjectsDeleteAll.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Delete all objects", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					DrawPage page = doc.ActivePage;
					DrawObjectActions.DeleteAll(doc, page);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsObjectsToBack.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Move selected objects to back", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					DrawPage page = doc.ActivePage;
					DrawObjectActions.SendToBackSelected(doc, page,
						(contr.Options.GUIOptions.DrawTool as DrawPointerTool).TempSelected);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsObjectsToFront.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Move selected objects to front", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					DrawPage page = doc.ActivePage;
					DrawObjectActions.BringToFrontSelected(doc, page,
						(contr.Options.GUIOptions.DrawTool as DrawPointerTool).TempSelected);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsObjectsRotateLeft.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Rotate selected objects to left", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					DrawPage page = doc.ActivePage;
					// With a custom angle, left rotation always uses the negative absolute value.
					// For example, a stored angle of 30 or -30 both give -30. Without a custom
					// angle it uses -90.
					DrawObjectActions.RotateSelected(
						contr.Options.DrawOptions.UseCustomRotate ?
							-Math.Abs(contr.Options.DrawOptions.RotateAngle) : -90,
						doc, page,
						(contr.Options.GUIOptions.DrawTool as DrawPointerTool).TempSelected);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsObjectsRotateRight.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Rotate selected objects to right", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					DrawPage page = doc.ActivePage;
					// Right rotation mirrors the left one: the positive absolute value of the
					// custom angle, or 90.
					DrawObjectActions.RotateSelected(
						contr.Options.DrawOptions.UseCustomRotate ?
						Math.Abs(contr.Options.DrawOptions.RotateAngle) : 90,
						doc, page,
						(contr.Options.GUIOptions.DrawTool as DrawPointerTool).TempSelected);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsObjectsRotateCustom.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Custom rotate selected objects", true);
					using(RotateForm frm = new RotateForm(contr.Options.DrawOptions.RotateAngle,
						contr.Options.DrawOptions.UseCustomRotate)) {
						if(frm.ShowDialog() == DialogResult.OK) {
							DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
							DrawPage page = doc.ActivePage;
							// The dialog's choices are saved to DrawOptions before rotating. The
							// rotation then uses RotateAngle with its sign as entered, not the
							// absolute value used by the left and right commands.
							contr.Options.DrawOptions.UseCustomRotate = frm.UseCustomAngle;
							contr.Options.DrawOptions.RotateAngle = frm.RotateAngle;
							contr.Options.DrawOptions.Save();
							DrawObjectActions.RotateSelected(contr.Options.DrawOptions.RotateAngle, doc, page,
								(contr.Options.GUIOptions.DrawTool as DrawPointerTool).TempSelected);
						}
					}
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsSmoothingAntiAlias.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select antialias smoothing", true);
					// Each smoothing and interpolation command passes one fixed
					// System.Drawing.Drawing2D enum value to its setter. These commands have no
					// slide-show check.
					SetSmoothingMode(System.Drawing.Drawing2D.SmoothingMode.AntiAlias);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsSmoothingDefault.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select default smoothing", true);
					SetSmoothingMode(System.Drawing.Drawing2D.SmoothingMode.Default);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsSmoothingHighQuality.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select high quality smoothing", true);
					SetSmoothingMode(System.Drawing.Drawing2D.SmoothingMode.HighQuality);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsSmoothingHighSpeed.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select high speed smoothing", true);
					SetSmoothingMode(System.Drawing.Drawing2D.SmoothingMode.HighSpeed);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsSmoothingNone.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select non smoothing", true);
					SetSmoothingMode(System.Drawing.Drawing2D.SmoothingMode.None);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsInterpolationBicubic.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select bicubic interpolation", true);
					// The interpolation commands follow the smoothing pattern, one
					// InterpolationMode value per menu item.
					SetInterpolationMode(System.Drawing.Drawing2D.InterpolationMode.Bicubic);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsInterpolationBilinear.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select bilinear interpolation", true);
					SetInterpolationMode(System.Drawing.Drawing2D.InterpolationMode.Bilinear);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsInterpolationDefault.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select default interpolation", true);
					SetInterpolationMode(System.Drawing.Drawing2D.InterpolationMode.Default);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsInterpolationHigh.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select high interpolation", true);
					SetInterpolationMode(System.Drawing.Drawing2D.InterpolationMode.High);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsInterpolationHighQualityBicubic.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select high quality bicubic interpolation", true);
					SetInterpolationMode(System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsInterpolationHighQualityBilinear.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select high quality bilinear interpolation", true);
					SetInterpolationMode(System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsInterpolationLow.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select low interpolation", true);
					SetInterpolationMode(System.Drawing.Drawing2D.InterpolationMode.Low);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ToolsInterpolationNearestNeighbor.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Select nearest neighbor interpolation", true);
					SetInterpolationMode(System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			// slide
			Commands.SlideViewModeStretch.Click += delegate {
				try {
					// Slide commands use the edit rule: blocked during a slide show unless
					// slide-show editing is on.
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Stretch slide view", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					DrawBox box = (dockPanel.ActiveDocument as DrawForm).DrawBox;
					// Stretch moves every page of the document to the origin, not just the active
					// page.
					foreach(DrawPage page in doc.Pages)
						page.Location = System.Drawing.Point.Empty;
					// The horizontal and vertical scales are computed separately, so the page
					// fills the box and may be distorted. A box of 800 by 300 with a 400 by 300
					// page gives ScaleX 2 and ScaleY 1.
					doc.ViewScaleX = box.Width / doc.ActivePage.Size.Width;
					doc.ViewScaleY = box.Height / doc.ActivePage.Size.Height;
					UpdateZoom((int)(doc.ViewScale * 100));
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideViewModeZoom.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Zoom slide view", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					DrawBox box = (dockPanel.ActiveDocument as DrawForm).DrawBox;
					// Zoom fits the page without distortion. It takes the smaller of the two
					// box-to-page ratios, so the whole page stays visible.
					float c_zw = box.Width / doc.ActivePage.Size.Width;
					float c_zh = box.Height / doc.ActivePage.Size.Height;
					System.Drawing.SizeF view = new System.Drawing.SizeF(doc.ActivePage.Size.Width *
						Math.Min(c_zw, c_zh), doc.ActivePage.Size.Height * Math.Min(c_zw, c_zh));
					// A box of 1000 by 600 with an 800 by 600 page gives ratios 1.25 and 1.0. The
					// view is 800 by 600, so both scales are set to 1.0.
					doc.ViewScaleX = view.Width / doc.ActivePage.Size.Width;
					doc.ViewScaleY = view.Height / doc.ActivePage.Size.Height;
					// Every page gets the same offset, which centres the scaled page in the box.
					// In the example above the offset is (100, 0).
					foreach(DrawPage page in doc.Pages)
						page.Location = new System.Drawing.Point((int)(box.Width - view.Width) / 2,
							(int)(box.Height - view.Height) / 2);
					UpdateZoom((int)(doc.ViewScale * 100));
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			Commands.SlideReplaceByBlank.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Replace slide by blank", true);
					// The replace commands all act on the current slide and differ only in the
					// source: blank, existing, web, snapshot or capturing.
					ReplaceObject(LocationType.Current, ObjectType.Blank);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideReplaceByExisting.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Replace slide by existing", true);
					ReplaceObject(LocationType.Current, ObjectType.Existing);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideReplaceByWeb.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Replace slide by web source", true);
					ReplaceObject(LocationType.Current, ObjectType.Web);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideReplaceBySnapShot.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Replace slide by snapshot", true);
					ReplaceObject(LocationType.Current, ObjectType.SnapShot);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideReplaceByCapturing.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Replace slide by capturing", true);
					ReplaceObject(LocationType.Current, ObjectType.Capturing);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertBlankFirst.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert blank slide at first", true);
					// The insert commands combine four positions (first, last, before, after) with
					// five sources through InsertObject. Each menu item fixes one pair.
					InsertObject(LocationType.First, ObjectType.Blank);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertBlankLast.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert blank slide at last", true);
					InsertObject(LocationType.Last, ObjectType.Blank);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertBlankBefore.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert blank slide before", true);
					InsertObject(LocationType.Before, ObjectType.Blank);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertBlankAfter.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert blank slide after", true);
					InsertObject(LocationType.After, ObjectType.Blank);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertExistingFirst.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert existing slide at first", true);
					InsertObject(LocationType.First, ObjectType.Existing);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertExistingLast.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert existing slide at last", true);
					InsertObject(LocationType.Last, ObjectType.Existing);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertExistingBefore.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert existing slide before", true);
					InsertObject(LocationType.Before, ObjectType.Existing);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertExistingAfter.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert existing slide after", true);
					InsertObject(LocationType.After, ObjectType.Existing);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertWebFirst.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert web source at first", true);
					InsertObject(LocationType.First, ObjectType.Web);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertWebLast.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert web source at last", true);
					InsertObject(LocationType.Last, ObjectType.Web);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertWebBefore.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert web source before", true);
					InsertObject(LocationType.Before, ObjectType.Web);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertWebAfter.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert web source after", true);
					InsertObject(LocationType.After, ObjectType.Web);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertSnapShotFirst.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert snapshot at first", true);
					InsertObject(LocationType.First, ObjectType.SnapShot);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertSnapShotLast.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert snapshot at last", true);
					InsertObject(LocationType.Last, ObjectType.SnapShot);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertSnapShotBefore.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert snapshot before", true);
					InsertObject(LocationType.Before, ObjectType.SnapShot);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertSnapShotAfter.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert snapshot after", true);
					InsertObject(LocationType.After, ObjectType.SnapShot);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertCapturingFirst.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert capturing at first", true);
					InsertObject(LocationType.First, ObjectType.Capturing);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertCapturingLast.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert capturing at last", true);
					InsertObject(LocationType.Last, ObjectType.Capturing);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertCapturingBefore.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert capturing before", true);
					InsertObject(LocationType.Before, ObjectType.Capturing);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideInsertCapturingAfter.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Insert capturing after", true);
					InsertObject(LocationType.After, ObjectType.Capturing);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideRemoveFirst.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Remove first slide", true);
					// The remove commands pass only a position to RemoveObject: first, last,
					// before, after, current or all.
					RemoveObject(LocationType.First);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideRemoveLast.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Remove last slide", true);
					RemoveObject(LocationType.Last);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideRemoveBefore.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Remove slide before", true);
					RemoveObject(LocationType.Before);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideRemoveAfter.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Remove slide after", true);
					RemoveObject(LocationType.After);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideRemoveCurrent.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Remove current slide", true);
					RemoveObject(LocationType.Current);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideRemoveAll.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Remove all slides", true);
					// All is the broadest position. It is passed to the same RemoveObject helper
					// as the single-slide removals.
					RemoveObject(LocationType.All);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideResize.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Resize slide", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					// The resize dialog starts from the active page's size, rounded to whole
					// pixels.
					using(SizeForm frm = new SizeForm(System.Drawing.Size.Round(doc.ActivePage.Size))) {
						if(frm.ShowDialog() == DialogResult.OK)
							DrawPageActions.Resize(new System.Drawing.Size(frm.NewWidth, frm.NewHeight), doc,
								doc.SelectedPages.ToArray());
					}
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideRotateLeft.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Rotate slide at left", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					// Slide rotation follows the object rotation rule: the signed absolute custom
					// angle, or -90 and 90. It uses SlideOptions instead of DrawOptions and
					// applies to all selected pages.
					DrawPageActions.Rotate(contr.Options.SlideOptions.UseCustomRotate ?
						-Math.Abs(contr.Options.SlideOptions.RotateAngle) : -90,
						doc, doc.SelectedPages.ToArray());
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideRotateRight.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Rotate slide at right", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					DrawPageActions.Rotate(contr.Options.SlideOptions.UseCustomRotate ?
						Math.Abs(contr.Options.SlideOptions.RotateAngle) : 90,
						doc, doc.SelectedPages.ToArray());
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideRotateCustom.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow && 
						!contr.Options.SlideOptions.IsSlideShowEdit)
						return;
					contr.Log.AddApplicationRecord("Custom slide rotate", true);
					using(RotateForm frm = new RotateForm(contr.Options.SlideOptions.RotateAngle,
						contr.Options.SlideOptions.UseCustomRotate)) {
						if(frm.ShowDialog() == DialogResult.OK) {
							DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
							contr.Options.SlideOptions.UseCustomRotate = frm.UseCustomAngle;
							contr.Options.SlideOptions.RotateAngle = frm.RotateAngle;
							contr.Options.SlideOptions.Save();
							// As with objects, the slide options are saved first and the signed
							// custom angle is applied without taking its absolute value.
							DrawPageActions.Rotate(contr.Options.SlideOptions.RotateAngle, doc,
								doc.SelectedPages.ToArray());
						}
					}
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlidePrev.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Go to previous slide", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					// Moving back needs at least two pages and an index of 1 or more. With 3 pages
					// at index 0, nothing changes.
					if(doc.Pages.Count > 1 && doc.ActivePageIndex >= 1)
						--doc.ActivePageIndex;
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideNext.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Go to next slide", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					// Moving forward stops at the last index. With 3 pages, index 2 is the limit.
					if(doc.Pages.Count > 1 && doc.ActivePageIndex < doc.Pages.Count - 1)
						++doc.ActivePageIndex;
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideShow.Click += delegate {
				try {
					// Because of this return, the handler can only start a slide show. Once the
					// mode is SlideShow, clicking this item does nothing.
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					// While a worker named "Open" is running, the click is ignored without a log
					// record.
					if(!ThreadWorker.IsRunning("Open")) {
						Controller.GetController().Log.AddApplicationRecord("Start slideshow", true);
						// The check mark is flipped first, and its new value decides what
						// SetSlideShow is asked to do.
						Commands.SlideShow.Checked = !Commands.SlideShow.Checked;
						SetSlideShow(Commands.SlideShow.Checked);
					}
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SlideDesktopBackground.Click += delegate {
				try {
					contr.Log.AddApplicationRecord("Make slide as background", true);
					DrawDoc doc = contr.Application.ActiveDocument as DrawDoc;
					// The desktop background is set on a ThreadWorker. The click returns
					// immediately, and exceptions inside DoWork are not caught by this handler's
					// catch.
					ThreadWorker worker = new ThreadWorker();
					worker.DoWork += delegate(object sender1, DoWorkEventArgs e1) {
						DrawPage page = e1.Argument as DrawPage;
						// The page image is rendered inside the worker and disposed after
						// SetDesktopBackground returns, with the page's background colour and
						// centred placement.
						using(System.Drawing.Image img = page.ToImage()) {
							Desktop.SetDesktopBackground(img, DesktopBackgroundStyle.Center, page.BackColor, true);
						}
					};
					// The active page is read when the user clicks and passed as the worker's
					// argument, so a later page change does not alter which page is used.
					worker.RunWorkerAsync(doc.ActivePage);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			// view
			Commands.ViewMainMenu.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Show/hide main menu", true);
					// The chained assignment sets the menu's visibility and the item's check mark
					// to the same negated value. This menu choice is not saved to the options.
					Commands.ViewMainMenu.Checked = menuStrip.Visible = !Commands.ViewMainMenu.Checked;
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ViewToolPanel.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					Commands.ViewToolPanel.Checked = toolStrip.Visible = !Commands.ViewToolPanel.Checked;
					contr.Log.AddApplicationRecord("Show/hide tool panel", true);
					// The tool panel and status panel states are stored in GUIOptions and saved at
					// once.
					contr.Options.GUIOptions.ToolPanelVisible = Commands.ViewToolPanel.Checked;
					contr.Options.GUIOptions.Save();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ViewPaintPanel.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Show/hide paint panel", true);
					// The paint, explorer and slide panels are asked for the opposite of their
					// current check state. Updating the check mark is left to the Show methods.
					ShowPaintWindow(!Commands.ViewPaintPanel.Checked);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ViewExplorerPanel.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Show/hide slide explorer panel", true);
					ShowExplorerWindow(!Commands.ViewExplorerPanel.Checked);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ViewSlidePanel.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Show/hide slide thumbnail panel", true);
					ShowSlideWindow(!Commands.ViewSlidePanel.Checked);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.ViewStatusPanel.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					Commands.ViewStatusPanel.Checked = statusStrip.Visible = !Commands.ViewStatusPanel.Checked;
					contr.Log.AddApplicationRecord("Show/hide status panel", true);
					contr.Options.GUIOptions.StatusPanelVisible = Commands.ViewStatusPanel.Checked;
					contr.Options.GUIOptions.Save();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			// settings
			Commands.SettingsOptions.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Show settings form", true);
					// The options form works on the controller's Options. Nothing is applied or
					// saved unless it returns OK.
					using(OptionsForm frm = new OptionsForm(contr.Options)) {
						if(frm.ShowDialog(this) == DialogResult.OK) {
							// The form's values are applied first, then saved. The thumbnail panel
							// colour and the drawing parameters are then refreshed from the
							// applied options.
							frm.ApplyOptions();
							contr.Options.Save();
							thumbPanel.BackColor = contr.Options.GUIOptions.ThumbPanelBackColor;
							UpdateDrawParams();
						}
					}
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.SettingsCansel.Click += delegate {
				try {
					// Every running ThreadWorker is stopped, including during a slide show, and no
					// log record is written.
					ThreadWorker.KillAll();
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				} };
			// window
			Commands.WindowMaximize.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Maximize window", true);
					// The window state commands are ignored during a slide show.
					WindowState = FormWindowState.Maximized;
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.WindowMinimize.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Minimize window", true);
					WindowState = FormWindowState.Minimized;
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.WindowCascade.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					// The MDI layout commands are ignored during a slide show and write no log
					// record.
					LayoutMdi(MdiLayout.Cascade);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.WindowHorizontal.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					LayoutMdi(MdiLayout.TileHorizontal);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.WindowVertical.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					LayoutMdi(MdiLayout.TileVertical);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			// help
			Commands.HelpContents.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Show help contents", true);
					// Each help command opens the help file with Help.ShowHelp at the chosen
					// navigator and also passes the same path to ShowHelpViewer.
					Help.ShowHelp(this, contr.Options.HelpPath, HelpNavigator.TableOfContents);
					ShowHelpViewer(contr.Options.HelpPath);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.HelpIndex.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Show help index", true);
					Help.ShowHelp(this, contr.Options.HelpPath, HelpNavigator.Index);
					ShowHelpViewer(contr.Options.HelpPath);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.HelpSearch.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Show help search", true);
					Help.ShowHelp(this, contr.Options.HelpPath, HelpNavigator.Find);
					ShowHelpViewer(contr.Options.HelpPath);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.HelpInfo.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Show system info", true);
					// The system info, feedback and about forms are shown modally with this form
					// as their owner.
					new SystemInfoForm().ShowDialog(this);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.HelpFeedback.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Show feedback form", true);
					new FeedbackForm().ShowDialog(this);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			Commands.HelpAbout.Click += delegate {
				try {
					if(contr.Options.GUIOptions.DisplayMode == DisplayMode.SlideShow)
						return;
					contr.Log.AddApplicationRecord("Show about form", true);
					new AboutForm().ShowDialog(this);
				}
				catch(Exception ex) {
					new DalvetoException(ex);
				}
			};
			// finalize
			InitCommandsEvents();
		}
	}
}
