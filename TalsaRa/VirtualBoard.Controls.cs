/*
 * Builds the board's user interface parts. The main menu and tool strip are made from the shared
 * Commands, alongside the status strip, dock panel, timer and thumbnail panel with a floating
 * slide preview. The file dialogs get filters assembled from the loaded plugins. InitStartView
 * then applies the saved GUI options to these parts, so the tool strip, status strip and thumbnail
 * panel must already exist when it runs. The path box on the tool strip turns typed text into a
 * URI, passes it to the URI loader and records it in the history.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;
using DrawLib;
using DocOrg;
using ToolkitLib;
using ConfigOrg;
using ScanLib;
using System.Reflection;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Xml.Serialization;
using WeifenLuo.WinFormsUI.Docking;

namespace TalsaRa
{
	/// <summary>Virtual board application for working with digital documents (system user interface).</summary>
	public sealed partial class VirtualBoard : Form
	{
		#region Forms

		/// <summary>Initializes the main menu.</summary>
		private void InitMenu()
		{
			// Every item comes from Toolkit.CreateMenuItem with a shared Command. The same Command
			// objects back the tool strip buttons and the controller's condition lists.
			menuStrip = new MenuStrip();
			// File menu
			ToolStripMenuItem fileMenu = Toolkit.CreateMenuItem(Commands.File);
			ToolStripMenuItem openMenu = Toolkit.CreateMenuItem(Commands.FileOpen);
			openMenu.DropDownItems.AddRange(new ToolStripItem[] {
				Toolkit.CreateMenuItem(Commands.FileOpenFile),
				Toolkit.CreateMenuItem(Commands.FileOpenDir),
				Toolkit.CreateMenuItem(Commands.FileOpenWeb),
				Toolkit.CreateMenuItem(Commands.FileOpenWIA),
		 	});
			fileMenu.DropDownItems.AddRange(new ToolStripItem[]{
				Toolkit.CreateMenuItem(Commands.FileNew),
				openMenu,
				Toolkit.CreateMenuItem(Commands.FileClose),
				Toolkit.CreateMenuItem(Commands.FileCloseAll),
				Toolkit.CreateMenuItem(Commands.FileCloseAllButThisOne),
				new ToolStripSeparator(),
				Toolkit.CreateMenuItem(Commands.FileSave),
				Toolkit.CreateMenuItem(Commands.FileSaveAs),
				Toolkit.CreateMenuItem(Commands.FileSaveAll),
				new ToolStripSeparator(),
				Toolkit.CreateMenuItem(Commands.FilePageSetup),
				Toolkit.CreateMenuItem(Commands.FilePrintPreview),
				Toolkit.CreateMenuItem(Commands.FilePrint),
				new ToolStripSeparator(),
				Toolkit.CreateMenuItem(Commands.FileExit) });

			// Edit menu
			ToolStripMenuItem editMenu = Toolkit.CreateMenuItem(Commands.Edit);
			editMenu.DropDownItems.AddRange(new ToolStripItem[] {
				Toolkit.CreateMenuItem(Commands.EditUndo),
				Toolkit.CreateMenuItem(Commands.EditRedo),
				new ToolStripSeparator(),
				Toolkit.CreateMenuItem(Commands.EditCut),
				Toolkit.CreateMenuItem(Commands.EditCopy),
				Toolkit.CreateMenuItem(Commands.EditPaste),
				new ToolStripSeparator(),
				Toolkit.CreateMenuItem(Commands.EditClearClipboard),
			});

			// Tools menu
			ToolStripMenuItem toolMenu = Toolkit.CreateMenuItem(Commands.Tools);

			//		ToolsObjects
			ToolStripMenuItem objectMenu = Toolkit.CreateMenuItem(Commands.ToolsObjects);
			ToolStripMenuItem rotateMenu = Toolkit.CreateMenuItem(Commands.ToolsObjectsRotate);
			// The object rotation submenu is nested inside the Objects menu, below the selection,
			// deletion and ordering items.
			rotateMenu.DropDownItems.AddRange(new ToolStripItem[]{
				Toolkit.CreateMenuItem(Commands.ToolsObjectsRotateLeft),
				Toolkit.CreateMenuItem(Commands.ToolsObjectsRotateRight),
				new ToolStripSeparator(), 
				Toolkit.CreateMenuItem(Commands.ToolsObjectsRotateCustom),
			});
			objectMenu.DropDownItems.AddRange(new ToolStripItem[]{
				Toolkit.CreateMenuItem(Commands.ToolsObjectsSelectAll),
				Toolkit.CreateMenuItem(Commands.ToolsObjectsUnselectAll),
				new ToolStripSeparator(), 
				Toolkit.CreateMenuItem(Commands.ToolsObjectsDelete), 
				Toolkit.CreateMenuItem(Commands.ToolsObjectsDeleteAll),
				new ToolStripSeparator(), 
				Toolkit.CreateMenuItem(Commands.ToolsObjectsToBack),
				Toolkit.CreateMenuItem(Commands.ToolsObjectsToFront),
				new ToolStripSeparator(), 
				rotateMenu,
			});

			//		ToolsSmoothing
			ToolStripMenuItem smoothingMenu = Toolkit.CreateMenuItem(Commands.ToolsSmoothing);
			smoothingMenu.DropDownItems.AddRange(new ToolStripItem[]{
				Toolkit.CreateMenuItem(Commands.ToolsSmoothingAntiAlias),
				Toolkit.CreateMenuItem(Commands.ToolsSmoothingDefault),
				Toolkit.CreateMenuItem(Commands.ToolsSmoothingHighQuality),
				Toolkit.CreateMenuItem(Commands.ToolsSmoothingHighSpeed), 
				Toolkit.CreateMenuItem(Commands.ToolsSmoothingNone), 
			});

			//		ToolsInterpolation
			ToolStripMenuItem interpolationMenu = Toolkit.CreateMenuItem(Commands.ToolsInterpolation);
			interpolationMenu.DropDownItems.AddRange(new ToolStripItem[]{
				Toolkit.CreateMenuItem(Commands.ToolsInterpolationBicubic), 
				Toolkit.CreateMenuItem(Commands.ToolsInterpolationBilinear), 
				Toolkit.CreateMenuItem(Commands.ToolsInterpolationDefault), 
				Toolkit.CreateMenuItem(Commands.ToolsInterpolationHigh), 
				Toolkit.CreateMenuItem(Commands.ToolsInterpolationHighQualityBicubic), 
				Toolkit.CreateMenuItem(Commands.ToolsInterpolationHighQualityBilinear), 
				Toolkit.CreateMenuItem(Commands.ToolsInterpolationLow),				
				Toolkit.CreateMenuItem(Commands.ToolsInterpolationNearestNeighbor), 
			});

			//		Tools
			toolMenu.DropDownItems.AddRange(new ToolStripItem[]{ 
				Toolkit.CreateMenuItem(Commands.ToolsPointer),
				Toolkit.CreateMenuItem(Commands.ToolsPen),
				Toolkit.CreateMenuItem(Commands.ToolsHighlighter),
				new ToolStripSeparator(), 
				
				Toolkit.CreateMenuItem(Commands.ToolsEraser), 
				Toolkit.CreateMenuItem(Commands.ToolsEraseAll),
				new ToolStripSeparator(), 
				
				Toolkit.CreateMenuItem(Commands.ToolsRegion),
				new ToolStripSeparator(), 

				Toolkit.CreateMenuItem(Commands.ToolsText),
				new ToolStripSeparator(), 

				Toolkit.CreateMenuItem(Commands.ToolsLine),
				Toolkit.CreateMenuItem(Commands.ToolsLines),
				Toolkit.CreateMenuItem(Commands.ToolsCurve),
				Toolkit.CreateMenuItem(Commands.ToolsBezier),
				new ToolStripSeparator(), 

				Toolkit.CreateMenuItem(Commands.ToolsPicture),
				new ToolStripSeparator(), 

				Toolkit.CreateMenuItem(Commands.ToolsRectangle),
				Toolkit.CreateMenuItem(Commands.ToolsEllipse),
				new ToolStripSeparator(), 
				

				objectMenu,
				new ToolStripSeparator(), 
				
				smoothingMenu,
				
				interpolationMenu,
				new ToolStripSeparator(), 
	
				Toolkit.CreateMenuItem(Commands.ToolsZoomIn),
				Toolkit.CreateMenuItem(Commands.ToolsZoomOut),
				Toolkit.CreateMenuItem(Commands.ToolsZoomNon),
			});

			// Slide menu
			ToolStripMenuItem slideMenu = Toolkit.CreateMenuItem(Commands.Slide);

			ToolStripMenuItem viewModeMenu = Toolkit.CreateMenuItem(Commands.SlideViewMode);
			viewModeMenu.DropDownItems.AddRange(new ToolStripItem[] {
				Toolkit.CreateMenuItem(Commands.SlideViewModeStretch),
				Toolkit.CreateMenuItem(Commands.SlideViewModeZoom),
			});

			ToolStripMenuItem replaceMenu = Toolkit.CreateMenuItem(Commands.SlideReplace);
			replaceMenu.DropDownItems.AddRange(new ToolStripItem[] {
				Toolkit.CreateMenuItem(Commands.SlideReplaceByBlank),
				Toolkit.CreateMenuItem(Commands.SlideReplaceByExisting),
				Toolkit.CreateMenuItem(Commands.SlideReplaceByWeb),			    
				Toolkit.CreateMenuItem(Commands.SlideReplaceBySnapShot),
				Toolkit.CreateMenuItem(Commands.SlideReplaceByCapturing)
			});

			ToolStripMenuItem insertMenu = Toolkit.CreateMenuItem(Commands.SlideInsert);
			// Insert entries are grouped by source, each in First, Before, After, Last order.
			insertMenu.DropDownItems.AddRange(new ToolStripItem[] {
				Toolkit.CreateMenuItem(Commands.SlideInsertBlankFirst),
				Toolkit.CreateMenuItem(Commands.SlideInsertBlankBefore),
				Toolkit.CreateMenuItem(Commands.SlideInsertBlankAfter),
				Toolkit.CreateMenuItem(Commands.SlideInsertBlankLast),
				new ToolStripSeparator(),
				Toolkit.CreateMenuItem(Commands.SlideInsertExistingFirst),
				Toolkit.CreateMenuItem(Commands.SlideInsertExistingBefore),
				Toolkit.CreateMenuItem(Commands.SlideInsertExistingAfter),
				Toolkit.CreateMenuItem(Commands.SlideInsertExistingLast),
				new ToolStripSeparator(),
				Toolkit.CreateMenuItem(Commands.SlideInsertWebFirst),
				Toolkit.CreateMenuItem(Commands.SlideInsertWebBefore),
				Toolkit.CreateMenuItem(Commands.SlideInsertWebAfter),
				Toolkit.CreateMenuItem(Commands.SlideInsertWebLast),
				new ToolStripSeparator(),
				Toolkit.CreateMenuItem(Commands.SlideInsertSnapShotFirst),
				Toolkit.CreateMenuItem(Commands.SlideInsertSnapShotBefore),
				Toolkit.CreateMenuItem(Commands.SlideInsertSnapShotAfter),
				Toolkit.CreateMenuItem(Commands.SlideInsertSnapShotLast),
				new ToolStripSeparator(),
				Toolkit.CreateMenuItem(Commands.SlideInsertCapturingFirst),
				Toolkit.CreateMenuItem(Commands.SlideInsertCapturingBefore),
				Toolkit.CreateMenuItem(Commands.SlideInsertCapturingAfter),
				Toolkit.CreateMenuItem(Commands.SlideInsertCapturingLast),
			});

			ToolStripMenuItem removeMenu = Toolkit.CreateMenuItem(Commands.SlideRemove);
			removeMenu.DropDownItems.AddRange(new ToolStripItem[] {
				Toolkit.CreateMenuItem(Commands.SlideRemoveFirst),
				Toolkit.CreateMenuItem(Commands.SlideRemoveBefore),
				Toolkit.CreateMenuItem(Commands.SlideRemoveCurrent),
				Toolkit.CreateMenuItem(Commands.SlideRemoveAfter),
				Toolkit.CreateMenuItem(Commands.SlideRemoveLast),
				Toolkit.CreateMenuItem(Commands.SlideRemoveAll)
			});

			ToolStripMenuItem rotateSlideMenu = Toolkit.CreateMenuItem(Commands.SlideRotate);
			rotateSlideMenu.DropDownItems.AddRange(new ToolStripItem[] {
				Toolkit.CreateMenuItem(Commands.SlideRotateRight),
				Toolkit.CreateMenuItem(Commands.SlideRotateLeft),
				new ToolStripSeparator(),
				Toolkit.CreateMenuItem(Commands.SlideRotateCustom),
			});

			slideMenu.DropDownItems.AddRange(new ToolStripItem[] {
				viewModeMenu,
				new ToolStripSeparator(),
				
				replaceMenu,
				new ToolStripSeparator(),
				
				insertMenu,
				new ToolStripSeparator(),
				
				removeMenu,
				new ToolStripSeparator(),
				
				Toolkit.CreateMenuItem(Commands.SlideResize),
				rotateSlideMenu,
				new ToolStripSeparator(),
				
				Toolkit.CreateMenuItem(Commands.SlidePrev),
				Toolkit.CreateMenuItem(Commands.SlideNext),
				new ToolStripSeparator(),
				
				Toolkit.CreateMenuItem(Commands.SlideShow),
				new ToolStripSeparator(),
				
				Toolkit.CreateMenuItem(Commands.SlideDesktopBackground)
			});

			// View menu
			ToolStripMenuItem viewMenu = Toolkit.CreateMenuItem(Commands.View);
			ToolStripMenuItem viewPanelMenu = Toolkit.CreateMenuItem(Commands.ViewPanel);
			viewPanelMenu.DropDownItems.AddRange(new ToolStripItem[] {
				Toolkit.CreateMenuItem(Commands.ViewToolPanel),
				Toolkit.CreateMenuItem(Commands.ViewPaintPanel),
				Toolkit.CreateMenuItem(Commands.ViewExplorerPanel),
				Toolkit.CreateMenuItem(Commands.ViewSlidePanel),
				Toolkit.CreateMenuItem(Commands.ViewStatusPanel),
			});
			viewMenu.DropDownItems.AddRange(new ToolStripItem[] {
				Toolkit.CreateMenuItem(Commands.ViewMainMenu),
				viewPanelMenu,
			});

			// Settings menu
			ToolStripMenuItem settingsMenu = Toolkit.CreateMenuItem(Commands.Settings);
			settingsMenu.DropDownItems.AddRange(new ToolStripItem[] {
				Toolkit.CreateMenuItem(Commands.SettingsOptions),
				new ToolStripSeparator(),
				Toolkit.CreateMenuItem(Commands.SettingsCansel)
			});

			// Window menu
			ToolStripMenuItem windowMenu = Toolkit.CreateMenuItem(Commands.Window);
			windowMenu.DropDownItems.AddRange(new ToolStripItem[] {
				Toolkit.CreateMenuItem(Commands.WindowMinimize),
				Toolkit.CreateMenuItem(Commands.WindowMaximize),
			});

			// Help menu
			ToolStripMenuItem helpMenu = Toolkit.CreateMenuItem(Commands.Help);
			helpMenu.DropDownItems.AddRange(new ToolStripItem[] {
				Toolkit.CreateMenuItem(Commands.HelpContents),
				Toolkit.CreateMenuItem(Commands.HelpIndex),
				Toolkit.CreateMenuItem(Commands.HelpSearch),
				new ToolStripSeparator(),
				Toolkit.CreateMenuItem(Commands.HelpInfo),
				new ToolStripSeparator(),
				Toolkit.CreateMenuItem(Commands.HelpFeedback),
				Toolkit.CreateMenuItem(Commands.HelpAbout)
			});


			// MenuStrip
			menuStrip.Items.AddRange(new[] { fileMenu, editMenu, toolMenu, slideMenu, viewMenu, settingsMenu, windowMenu, helpMenu });
			// Assigning MainMenuStrip makes this strip the form's main menu, which Windows Forms
			// uses for menu merging and keyboard access.
			MainMenuStrip = menuStrip;
		}

		/// <summary>Initializes the controls.</summary>
		private void InitControls()
		{
			// The dock panel is created before the thumbnail panel. Neither is added to the form's
			// Controls here.
			InitDockPanel();
			InitThumbPanel();
		}

		/// <summary>Initializes the dock panel.</summary>
		private void InitDockPanel()
		{
			dockPanel = new DockPanel();
			dockPanel.ActiveAutoHideContent = null;
			dockPanel.Dock = DockStyle.Fill;
			dockPanel.DockBackColor = Color.White;
		}

		/// <summary>Initializes the timer.</summary>
		private void InitTimer()
		{
			timer = new System.Windows.Forms.Timer();
			// Once started, the timer ticks every 100 ms. It is neither started nor given a Tick
			// handler here.
			timer.Interval = 100;
		}

		/// <summary>Initializes the status strip.</summary>
		private void InitStatusStrip()
		{
			statusStrip = new StatusStrip();
			statusStrip.ShowItemToolTips = true;

			// Mode
			statusModeLabel = new ToolStripStatusLabel();
			statusModeLabel.AutoSize = true;
			// Spring lets the mode label take all free width, which pushes the progress bar and
			// slide label to the right end.
			statusModeLabel.Spring = true;
			statusModeLabel.Text = "Ready";
			statusModeLabel.TextAlign = ContentAlignment.MiddleLeft;
			statusModeLabel.ToolTipText = "Status strip";

			// Progress
			statusProgressBar = new ToolStripProgressBar();
			statusProgressBar.Size = new Size(300, 16);
			// With Step 20, five PerformStep calls fill the default 0 to 100 range. The bar stays
			// hidden until something shows it.
			statusProgressBar.Step = 20;
			statusProgressBar.Style = ProgressBarStyle.Continuous;
			statusProgressBar.ToolTipText = "Operation progress";
			statusProgressBar.Visible = false;

			// Slide number
			statusNumberLabel = new ToolStripStatusLabel();
			statusNumberLabel.BorderStyle = Border3DStyle.Sunken;
			statusNumberLabel.AutoSize = true;
			// The slide label starts empty and is filled with GetInfo text once a document is
			// active.
			statusNumberLabel.Text = "";
			statusNumberLabel.TextAlign = ContentAlignment.MiddleLeft;
			statusNumberLabel.ToolTipText = "Slide number";

			// Register
			statusStrip.Items.AddRange(new ToolStripItem[]{ 
				statusModeLabel,
				statusProgressBar,			
				statusNumberLabel,
			});
		}

		/// <summary>Initializes the tool strip.</summary>
		private void InitToolStrip()
		{
			Controller contr = Controller.GetController();

			toolStrip = new ToolStrip();
			toolStrip.Dock = DockStyle.Top;
			toolStrip.RenderMode = ToolStripRenderMode.Professional;
			toolStrip.Stretch = true;
			toolStrip.ShowItemToolTips = true;
			toolStrip.CanOverflow = true;
			toolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
			toolStrip.AllowItemReorder = false;
			toolStrip.GripStyle = ToolStripGripStyle.Hidden;

			// Combobox "Path"
			pathComboBox = new ToolStripComboBox();
			pathComboBox.DropDownStyle = ComboBoxStyle.DropDown;
			pathComboBox.AutoSize = false;
			pathComboBox.AutoToolTip = true;
			pathComboBox.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			pathComboBox.Dock = DockStyle.Fill;
			pathComboBox.Size = new Size(300, 40);
			// Sorted keeps the history entries in alphabetical order whatever the insertion order.
			// Auto-complete draws on the same list items.
			pathComboBox.Sorted = true;
			pathComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			pathComboBox.MaxDropDownItems = 10;
			pathComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
			// On every history change the items are refilled and the history is saved, so the list
			// and the stored history stay the same.
			pathComboBox.Items.AddRange(contr.History.ToArray());
			contr.History.Changed += (sender, e) =>
			{
				pathComboBox.Items.Clear();
				pathComboBox.Items.AddRange(contr.History.ToArray());
				contr.History.Save();
			};
			pathComboBox.Padding = new Padding(0, 20, 0, 20);
			pathComboBox.ToolTipText = "Enter document path";
			pathComboBox.KeyDown += (sender, e) =>
			 {
				 if (e.KeyCode == Keys.Return)
				 {
					 string path = pathComboBox.Text;
					 if (!string.IsNullOrEmpty(path))
					 {
						 Uri uri = null;
						 try { uri = new Uri(path); }
						 catch { try { uri = new Uri("http://" + path); } catch { uri = null; } }
						 if (uri != null)
						 {
							 // A URI is added to History only when MakeHistory is on. That
							 // addition then refreshes the list through the Changed handler above.
							 if (contr.Options.GeneralOptions.MakeHistory)
								 contr.History.Add(uri.ToString());

							 // The loader receives a one-element array and the configured
							 // OpenSelectOrder.
							 contr.Loaders[ContentType.Uris].Load(new Uri[] { uri }, contr.Options.GeneralOptions.OpenSelectOrder, false, null);
						 }
					 }
				 }
			 };
			pathComboBox.KeyUp += (sender, e) =>
			 {
				 // Ctrl+V on key up replaces the whole box text with the clipboard text, rather
				 // than inserting at the caret.
				 if (e.Control && e.KeyCode == Keys.V && Clipboard.ContainsText())
					 pathComboBox.Text = Clipboard.GetText();
			 };

			// Buttons
			toolStrip.Items.AddRange(new ToolStripItem[]
			{
				Toolkit.CreateToolButton(Commands.FileNew),
				Toolkit.CreateToolButton(Commands.FileOpenFile),
				Toolkit.CreateToolButton(Commands.FileSave),			
				Toolkit.CreateToolButton(Commands.FilePrintPreview),
				Toolkit.CreateToolButton(Commands.FilePrint),				
				CreateSeparator(),
				
				Toolkit.CreateToolButton(Commands.EditUndo),
				Toolkit.CreateToolButton(Commands.EditRedo),
				CreateSeparator(),
				
				Toolkit.CreateToolButton(Commands.SlidePrev),
				Toolkit.CreateToolButton(Commands.SlideNext),
				CreateSeparator(),
				
				Toolkit.CreateToolButton(Commands.SlideShow),
				CreateSeparator(),

				Toolkit.CreateToolButton(Commands.SettingsOptions),
				CreateSeparator(),

				Toolkit.CreateToolButton(Commands.SettingsCansel),
				CreateSeparator(),

				pathComboBox,
			});
		}

		/// <summary>Create separator for tool strip.</summary>
		private static ToolStripSeparator CreateSeparator()
		{
			// Height 40 matches the tool strip height set in InitStartView. AutoSize is off so
			// that this height is kept.
			return new ToolStripSeparator() { AutoSize = false, Height = 40 };
		}

		/// <summary>Gets the string of document open filters.</summary>
		private string GetOpenFilter()
		{
			// The filters come from DrawDoc.FilterString and from every document converter type
			// exposing both FilterDescription and FilterString. Of the document plugins, only
			// ArchiveDoc is used. Formats are keyed by description in a SortedDictionary, so they
			// come out in alphabetical order, and a later type with the same description replaces
			// the earlier filter.
			Controller contr = Controller.GetController();

			// Document plugins
			SortedDictionary<string, string> formats = new SortedDictionary<string, string>();
			foreach (Plugin plugin in contr.Plugins[typeof(IDocConverter).ToString()])
				foreach (string className in plugin.GetTypes(false))
				{
					if (className == "InfoPathDocConverter") // from all supported formats
						continue;
					if (plugin.HasProperty(className, "FilterDescription") && plugin.HasProperty(className, "FilterString"))
						formats[(string)plugin.InvokeProperty(className, "FilterDescription", null, null)] = (string)plugin.InvokeProperty(className, "FilterString", null, null);
				}

			foreach (Plugin plugin in contr.Plugins[typeof(Document).ToString()])
				foreach (string className in plugin.GetTypes(false))
					if (className == "ArchiveDoc")
					{
						if (plugin.HasProperty(className, "FilterDescription") && plugin.HasProperty(className, "FilterString"))
							formats[(string)plugin.InvokeProperty(className, "FilterDescription", null, null)] = (string)plugin.InvokeProperty(className, "FilterString", null, null);
					}


			// Filters composite (open filters)
			{
				string oFilt = string.Empty;
				// With two formats, A with "*.a" and B with "*.b", the result is "All supported
				// formats|V;*.a;*.b|VirtualBoard files|V|A|*.a|B|*.b", where V is
				// DrawDoc.FilterString. With no formats, only the two VirtualBoard entries remain.
				oFilt += "All supported formats|" + DrawDoc.FilterString + (formats.Count > 0 ? ";" : "");
				if (formats.Count > 0) for (int f = 0; f < formats.Keys.Count; f++) oFilt += formats[System.Linq.Enumerable.ElementAt(formats.Keys, f)] + (f < formats.Count - 1 ? ";" : "");
				oFilt += "|VirtualBoard files|" + DrawDoc.FilterString;
				if (formats.Count > 0) { oFilt += "|"; for (int f = 0; f < formats.Keys.Count; f++) { oFilt += formats.Keys.ElementAt(f) + "|" + formats[formats.Keys.ElementAt(f)] + (f < formats.Count - 1 ? "|" : ""); } }
				return oFilt;
			}
		}

		/// <summary>Gets the string of document save filters.</summary>
		private string GetSaveFilter()
		{
			// Each saver's FilterString is appended unchanged after the VirtualBoard entry, joined
			// by "|". A FileDialog filter is read as description and pattern pairs, so each
			// FilterString must carry both halves for the result to stay valid. Types without a
			// FilterString are left out.
			List<string> plugin_filters = new List<string>();
			Controller contr = Controller.GetController();

			// Document plugins
			foreach (Plugin plugin in contr.Plugins[typeof(IDocSaver).ToString()])
				foreach (string className in plugin.GetTypes(false))
					if (plugin.HasProperty(className, "FilterString"))
						plugin_filters.Add((string)plugin.InvokeProperty(className, "FilterString", null, null));

			// Filters composite (save filters)
			{
				string sFilt = string.Empty;
				sFilt += "VirtualBoard files|" + DrawDoc.FilterString;
				if (plugin_filters.Count > 0) { sFilt += "|"; for (int f = 0; f < plugin_filters.Count; f++) sFilt += plugin_filters[f] + (f < plugin_filters.Count - 1 ? "|" : ""); }
				return sFilt;
			}
		}

		/// <summary>Initializes the dialogs.</summary>
		private void InitDialogs()
		{
			// The filters are computed once here, so the plugins must already be loaded. Plugins
			// added later do not appear until this runs again.
			openFileDialog = Toolkit.CreateOpenFileDialog("Open document file", true);			
			openFileDialog.Filter = GetOpenFilter();

			saveFileDialog = Toolkit.CreateSaveFileDialog("Save document");
			saveFileDialog.Filter = GetSaveFilter();

			folderDialog = Toolkit.CreateFolderBrowserDialog("");

			colorDialog = Toolkit.CreateColorDialog();
			fontDialog = Toolkit.CreateFontDialog();
			printDialog = Toolkit.CreatePrintDialog();
			pageSetupDialog = Toolkit.CreatePageSetupDialog();
			printPreviewDialog = Toolkit.CreatePrintPreviewDialog();
		}

		/// <summary>Initializes the thumbnail panel.</summary>
		private void InitThumbPanel()
		{
			thumbPanel = new ThumbnailPanel();
			thumbPanel.Dock = DockStyle.Fill;
			thumbPanel.ImageMouseEnter += (sender, e) =>
			{
				Controller.GetController().Log.AddApplicationRecord("Enter mouse on slide thumbnail", true);

				// pos_picBox is the margin kept from the form edges, and pos_sbFill is the gap
				// between the pointer and the preview, both in pixels.
				const int pos_picBox = 8;
				const int pos_sbFill = 20;

				// Each thumbnail control's Tag holds its page index. That index selects both the
				// page and the matching entry in thumbPanel.DrawBoxes.
				int id = (int)((Control)sender).Tag;

				// Any exception raised while placing the preview is swallowed, and the preview
				// keeps its previous state.
				if ((Controller.GetController()).Application.ActiveDocument != null) try
						{
							// Slide prewiew preferences
							picBoxSlidePreview.BackColor = (Controller.GetController()).Options.SlideOptions.SlideAroundColor;
							picBoxSlidePreview.Page = ((DrawDoc)(Controller.GetController()).Application.ActiveDocument).Pages[id];
							if (picBoxSlidePreview.Page != null)
							{
								// Set form PictureBox size
								picBoxSlidePreview.Size = new System.Drawing.Size(260, 195);

								// Set active form PictureBox location
								Point picBoxPos = Point.Empty;

								Control thumbpanel_curr_picBox = thumbPanel.DrawBoxes[id];
								if (thumbPanel.ViewMode == ThumbnailPanel.DirectionMode.Horizontal)
								{
									// X starts at the thumbnail's position in form client
									// coordinates and is then clamped. With a client width of 1000
									// and X at 800, 800+260+8 exceeds 1000, so X becomes
									// 1000-260-8, which is 732. An X below 8 becomes 8.
									Point currItemPosition = this.PointToClient(thumbpanel_curr_picBox.PointToScreen(thumbpanel_curr_picBox.Location));
									picBoxPos.X = currItemPosition.X;

									// With the thumbnail window at the top, the preview sits 20
									// pixels below the pointer. At the bottom, its lower edge sits
									// 20 pixels above the pointer. In any other dock state Y stays
									// 0.
									if (thumbWindow.DockState == DockState.DockTop || thumbWindow.DockState == DockState.DockTopAutoHide)
										picBoxPos.Y = Control.MousePosition.Y + pos_sbFill;
									else if (thumbWindow.DockState == DockState.DockBottom || thumbWindow.DockState == DockState.DockBottomAutoHide)
										picBoxPos.Y = Control.MousePosition.Y - picBoxSlidePreview.Height - pos_sbFill;

									// По горизонтали
									if (picBoxPos.X + picBoxSlidePreview.Width + pos_picBox > ClientSize.Width)
										picBoxPos.X = ClientSize.Width - picBoxSlidePreview.Width - pos_picBox;
									else if (picBoxPos.X - pos_picBox < 0)
										picBoxPos.X = pos_picBox;
								}
								else
								{
									// Docked left, the preview starts 20 pixels inside the
									// thumbnail window's right edge. Docked right, its right edge
									// sits 40 pixels left of the pointer. Otherwise X stays 0.
									if (thumbWindow.DockState == DockState.DockLeftAutoHide || thumbWindow.DockState == DockState.DockLeft) picBoxPos.X = thumbWindow.Location.X + thumbWindow.Size.Width - pos_sbFill;
									else if (thumbWindow.DockState == DockState.DockRightAutoHide || thumbWindow.DockState == DockState.DockRight) picBoxPos.X = Control.MousePosition.X - picBoxSlidePreview.Size.Width - pos_sbFill - 20;

									// Y follows the thumbnail and is clamped into the client
									// height with the same 8-pixel margin as in the horizontal
									// case.
									picBoxPos.Y = this.PointToClient(thumbpanel_curr_picBox.PointToScreen(thumbpanel_curr_picBox.Location)).Y;

									// По вертикали
									if (picBoxPos.Y + picBoxSlidePreview.Height + pos_picBox > ClientSize.Height)
										picBoxPos.Y = ClientSize.Height - picBoxSlidePreview.Height - pos_picBox;
									else if (picBoxPos.Y - pos_picBox < 0)
										picBoxPos.Y = pos_picBox;
								}
								picBoxSlidePreview.Location = picBoxPos;


								// Вычисление итоговых размеров PictureBox
								SizeF dimensions = picBoxSlidePreview.Size;
								// The side with the larger scale is shrunk to keep the page's
								// aspect ratio. For an 800 by 1000 page, 260/800=0.325 exceeds
								// 195/1000=0.195, so the width becomes 156 and the preview is 156
								// by 195. A 1600 by 900 page gives 260 by 146.
								if ((dimensions.Width / picBoxSlidePreview.Page.Size.Width) > (dimensions.Height / picBoxSlidePreview.Page.Size.Height))
									dimensions.Width = picBoxSlidePreview.Page.Size.Width * (dimensions.Height / picBoxSlidePreview.Page.Size.Height);
								else
									dimensions.Height = picBoxSlidePreview.Page.Size.Height * (dimensions.Width / picBoxSlidePreview.Page.Size.Width);


								// Visible preview slide
								picBoxSlidePreview.Size = new System.Drawing.Size((int)dimensions.Width, (int)dimensions.Height);
								// BringToFront keeps the preview above the docked windows.
								picBoxSlidePreview.BringToFront();
								picBoxSlidePreview.Visible = true;
							}
						}
						catch { }
			};
			thumbPanel.ImageMouseLeave += (sender, e) =>
			{
				// Leaving a thumbnail always hides the preview, even when the enter handler failed
				// before showing it.
				Controller.GetController().Log.AddApplicationRecord("Leave mouse from slide thumbnail", true);

				// Visible preview slide
				picBoxSlidePreview.Visible = false;
				ToolkitLib.Toolkit.FlushMemory();
			};
			// The preview is created once and added straight to the form's Controls, so it can
			// float over the docked content. It starts hidden.
			picBoxSlidePreview = new DrawBox();
			picBoxSlidePreview.SizeMode = DrawLib.DrawSizeMode.Zoom;
			picBoxSlidePreview.TabStop = false;
			picBoxSlidePreview.Location = new Point(160, 72);
			picBoxSlidePreview.Size = new System.Drawing.Size(260, 195);
			picBoxSlidePreview.Visible = false;
			Controls.AddRange(new Control[] { picBoxSlidePreview });
		}

		/// <summary>Initializes declared applications view.</summary>
		private void InitStartView()
		{
			Controller contr = Controller.GetController();

			toolStrip.Height = 40;
			toolStrip.ImageScalingSize = new System.Drawing.Size(30, 30);
			// The main menu is marked visible on every start; no saved option is read for it.
			Commands.ViewMainMenu.Checked = true;

			StartPosition = FormStartPosition.Manual;
			// FormStartPosition.Manual is needed for the saved Location to take effect instead of
			// a system-chosen position.
			Location = contr.Options.GUIOptions.WindowLocation;
			ClientSize = contr.Options.GUIOptions.WindowSize;			
			// The bounds are set before WindowState, so the saved size and location are in place
			// when the state is applied.
			WindowState = contr.Options.GUIOptions.WindowState;
			
			// Each chained assignment gives the command check mark and the strip visibility the
			// same saved value.
			Commands.ViewToolPanel.Checked = toolStrip.Visible = contr.Options.GUIOptions.ToolPanelVisible;
			Commands.ViewStatusPanel.Checked = statusStrip.Visible = contr.Options.GUIOptions.StatusPanelVisible;

			ShowExplorerWindow(contr.Options.GUIOptions.ExplorerPanelVisible);
			ShowSlideWindow(contr.Options.GUIOptions.SlidePanelVisible);
			ShowPaintWindow(contr.Options.GUIOptions.PaintToolPanelVisible);

			// DisplayMode is reset to Normal regardless of any earlier value.
			contr.Options.GUIOptions.DisplayMode = DisplayMode.Normal;

			thumbPanel.BackColor = contr.Options.GUIOptions.ThumbPanelBackColor;

			// A visible paint panel starts auto-hidden on the right edge rather than docked open.
			if (contr.Options.GUIOptions.PaintToolPanelVisible)
				paintWindow.DockState = DockState.DockRightAutoHide;
		}

		#endregion
	}
}
