/*
 * Builds the main form's Windows Forms pieces. CreateMenuItem and the two tool button factories
 * bind a new control to a Command through CommandControls. The context menu builders use those
 * factories to assemble nested slide and file menus. The resource loaders read embedded streams
 * from this assembly. The dialog factories return common dialogs preconfigured with fixed options.
 * Every call returns a new object, and the caller takes ownership of it.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace TalsaRa
{
	/// <summary>
	/// Contains static methods for create windows controls,used in MainForm class
	/// </summary>
	public sealed class Toolkit
	{
		#region Creating menus, toolbar, context menus

		/// <summary>
		/// Creates menu item for Command
		/// </summary>
		public static ToolStripMenuItem CreateMenuItem(Command command)
		{
			// A new item per call, because a ToolStripItem belongs to one owner at a time; sharing
			// one item between two menus would move it out of the first.
			ToolStripMenuItem item = new ToolStripMenuItem();
			// These flags are set on the shared Command object, not on the item. Each menu build
			// therefore shows and enables the command again, even if other code had turned it off.
			command.Visible=true;
			command.Enabled=true;
			// The binding to the command happens here, after the flags are set, so the new item
			// starts visible and enabled.
			CommandControls.SetCommand(item,command);
			return item;
		}


		/// <summary>
		/// Creates tool strip button for Command
		/// </summary>
		public static ToolStripButton CreateToolButton(Command command)
		{
			ToolStripButton item = new ToolStripButton();
			// Same pattern as CreateMenuItem: the chained assignment sets Enabled to true, then
			// Visible to that same value.
			command.Visible=command.Enabled=true;
			CommandControls.SetCommand(item,command);
			return item;
		}

		/// <summary>
		/// Creates tool strip dropdown button for Command
		/// </summary>
		public static ToolStripDropDownButton CreateToolDropDownButton(Command command)
		{
			// A drop-down button whose drop-down items the caller adds after binding.
			ToolStripDropDownButton item = new ToolStripDropDownButton();
			command.Visible=command.Enabled=true;
			CommandControls.SetCommand(item,command);
			return item;
		}

		/// <summary>
		/// Creates standart context menu for DrawDoc
		/// </summary>
		public static ContextMenuStrip CreateDrawDocContextMenu()
		{
			// The sub-menus are built first, so the top-level list below can place each one as a
			// single entry. Each parent item comes from its own command and gets its choices as
			// DropDownItems.
			ToolStripMenuItem miViewMode = Toolkit.CreateMenuItem(Commands.SlideViewMode);
			// View mode offers two choices, stretch and zoom.
			miViewMode.DropDownItems.AddRange(new ToolStripItem[]{
																	 Toolkit.CreateMenuItem(Commands.SlideViewModeStretch),
																	 Toolkit.CreateMenuItem(Commands.SlideViewModeZoom)
																 });
			ToolStripMenuItem miSlideReplace = Toolkit.CreateMenuItem(Commands.SlideReplace);
			// One replace entry per source: blank, existing, web, snapshot and capturing.
			miSlideReplace.DropDownItems.AddRange(new ToolStripItem[]{
																		 Toolkit.CreateMenuItem(Commands.SlideReplaceByBlank),
																		 Toolkit.CreateMenuItem(Commands.SlideReplaceByExisting),
																		 Toolkit.CreateMenuItem(Commands.SlideReplaceByWeb),
																		 Toolkit.CreateMenuItem(Commands.SlideReplaceBySnapShot),
																		 Toolkit.CreateMenuItem(Commands.SlideReplaceByCapturing)
																	 });
			ToolStripMenuItem miSlideInsert = Toolkit.CreateMenuItem(Commands.SlideInsert);
			// Insert has four groups, one per source: blank, existing, web, snapshot and
			// capturing. Each group has first, before, after and last, and separators mark the
			// groups off, giving 20 entries and 4 separators.
			miSlideInsert.DropDownItems.AddRange(new ToolStripItem[]{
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
																		Toolkit.CreateMenuItem(Commands.SlideInsertCapturingLast)
																		});
			ToolStripMenuItem miSlideRemove = Toolkit.CreateMenuItem(Commands.SlideRemove);
			// Remove covers first, before, current, after, last and all.
			miSlideRemove.DropDownItems.AddRange(new ToolStripItem[]{
																		Toolkit.CreateMenuItem(Commands.SlideRemoveFirst),
																		Toolkit.CreateMenuItem(Commands.SlideRemoveBefore),
																		Toolkit.CreateMenuItem(Commands.SlideRemoveCurrent),
																		Toolkit.CreateMenuItem(Commands.SlideRemoveAfter),
																		Toolkit.CreateMenuItem(Commands.SlideRemoveLast),
																		Toolkit.CreateMenuItem(Commands.SlideRemoveAll)
																	});
			ToolStripMenuItem miRotate = Toolkit.CreateMenuItem(Commands.SlideRotate);
			// A separator sets the custom rotation apart from the two fixed turns.
			miRotate.DropDownItems.AddRange(new ToolStripItem[]{
																   Toolkit.CreateMenuItem(Commands.SlideRotateRight),
																   Toolkit.CreateMenuItem(Commands.SlideRotateLeft),
																   new ToolStripSeparator(),
																   Toolkit.CreateMenuItem(Commands.SlideRotateCustom)
															   });
			ContextMenuStrip menu = new ContextMenuStrip();
			// Separators group the top level into file handling, page and print, clipboard, view
			// mode, replace, insert, remove, resize and rotate, navigation, and desktop
			// background.
			menu.Items.AddRange(new ToolStripItem[]{
													   Toolkit.CreateMenuItem(Commands.FileClose),
													   Toolkit.CreateMenuItem(Commands.FileCloseAllButThisOne),
													   new ToolStripSeparator(),
													   Toolkit.CreateMenuItem(Commands.FileSave),
													   Toolkit.CreateMenuItem(Commands.FileSaveAs),
													   new ToolStripSeparator(),
													   Toolkit.CreateMenuItem(Commands.FilePageSetup),
													   Toolkit.CreateMenuItem(Commands.FilePrintPreview),
													   Toolkit.CreateMenuItem(Commands.FilePrint),
													   new ToolStripSeparator(),
													   Toolkit.CreateMenuItem(Commands.EditCut),
													   Toolkit.CreateMenuItem(Commands.EditCopy),
													   Toolkit.CreateMenuItem(Commands.EditPaste),
													   new ToolStripSeparator(),
													   miViewMode,
													   new ToolStripSeparator(),
													   miSlideReplace,
													   new ToolStripSeparator(),
													   miSlideInsert,
													   new ToolStripSeparator(),
													   miSlideRemove,
													   new ToolStripSeparator(),
													   Toolkit.CreateMenuItem(Commands.SlideResize),
													   miRotate,
													   new ToolStripSeparator(),
													   Toolkit.CreateMenuItem(Commands.SlidePrev),
													   Toolkit.CreateMenuItem(Commands.SlideNext),
													   new ToolStripSeparator(),
													   Toolkit.CreateMenuItem(Commands.SlideDesktopBackground)
												   });
			// Each call returns a new strip with new items, so menus from separate calls share no
			// ToolStripItem instances, only the Command objects behind them.
			return menu;
		}

		/// <summary>
		/// Creates standart context menu for DrawPage
		/// </summary>
		public static ContextMenuStrip CreateDrawPageContextMenu()
		{
			// Builds the same structure and item order as CreateDrawDocContextMenu. Building it
			// separately gives the page its own strip and items.
			ToolStripMenuItem miViewMode = Toolkit.CreateMenuItem(Commands.SlideViewMode);
			miViewMode.DropDownItems.AddRange(new ToolStripItem[]{
																	 Toolkit.CreateMenuItem(Commands.SlideViewModeStretch),
																	 Toolkit.CreateMenuItem(Commands.SlideViewModeZoom)
																 });
			ToolStripMenuItem miSlideReplace = Toolkit.CreateMenuItem(Commands.SlideReplace);
			miSlideReplace.DropDownItems.AddRange(new ToolStripItem[]{
																		 Toolkit.CreateMenuItem(Commands.SlideReplaceByBlank),
																		 Toolkit.CreateMenuItem(Commands.SlideReplaceByExisting),
																		 Toolkit.CreateMenuItem(Commands.SlideReplaceByWeb),
																		 Toolkit.CreateMenuItem(Commands.SlideReplaceBySnapShot),
																		 Toolkit.CreateMenuItem(Commands.SlideReplaceByCapturing)		
																	 });
			ToolStripMenuItem miSlideInsert = Toolkit.CreateMenuItem(Commands.SlideInsert);
			miSlideInsert.DropDownItems.AddRange(new ToolStripItem[]{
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
																		Toolkit.CreateMenuItem(Commands.SlideInsertCapturingLast)
																		});
			ToolStripMenuItem miSlideRemove = Toolkit.CreateMenuItem(Commands.SlideRemove);
			miSlideRemove.DropDownItems.AddRange(new ToolStripItem[]{
																		Toolkit.CreateMenuItem(Commands.SlideRemoveFirst),
																		Toolkit.CreateMenuItem(Commands.SlideRemoveBefore),
																		Toolkit.CreateMenuItem(Commands.SlideRemoveCurrent),
																		Toolkit.CreateMenuItem(Commands.SlideRemoveAfter),
																		Toolkit.CreateMenuItem(Commands.SlideRemoveLast),
																		Toolkit.CreateMenuItem(Commands.SlideRemoveAll)
																	});
			ToolStripMenuItem miRotate = Toolkit.CreateMenuItem(Commands.SlideRotate);
			miRotate.DropDownItems.AddRange(new ToolStripItem[]{
																   Toolkit.CreateMenuItem(Commands.SlideRotateRight),
																   Toolkit.CreateMenuItem(Commands.SlideRotateLeft),
																   new ToolStripSeparator(),
																   Toolkit.CreateMenuItem(Commands.SlideRotateCustom)
															   });
			ContextMenuStrip menu = new ContextMenuStrip();
			// The top-level order matches the document menu, so a change to one list has to be
			// repeated in the other to keep both menus alike.
			menu.Items.AddRange(new ToolStripItem[]{
													   Toolkit.CreateMenuItem(Commands.FileClose),
													   Toolkit.CreateMenuItem(Commands.FileCloseAllButThisOne),
													   new ToolStripSeparator(),
													   Toolkit.CreateMenuItem(Commands.FileSave),
													   Toolkit.CreateMenuItem(Commands.FileSaveAs),
													   new ToolStripSeparator(),
													   Toolkit.CreateMenuItem(Commands.FilePageSetup),
													   Toolkit.CreateMenuItem(Commands.FilePrintPreview),
													   Toolkit.CreateMenuItem(Commands.FilePrint),
													   new ToolStripSeparator(),
													   Toolkit.CreateMenuItem(Commands.EditCut),
													   Toolkit.CreateMenuItem(Commands.EditCopy),
													   Toolkit.CreateMenuItem(Commands.EditPaste),
													   new ToolStripSeparator(),
													   miViewMode,
													   new ToolStripSeparator(),
													   miSlideReplace,
													   new ToolStripSeparator(),
													   miSlideInsert,
													   new ToolStripSeparator(),
													   miSlideRemove,
													   new ToolStripSeparator(),
													   Toolkit.CreateMenuItem(Commands.SlideResize),
													   miRotate,
													   new ToolStripSeparator(),
													   Toolkit.CreateMenuItem(Commands.SlidePrev),
													   Toolkit.CreateMenuItem(Commands.SlideNext),
													   new ToolStripSeparator(),
													   Toolkit.CreateMenuItem(Commands.SlideDesktopBackground)
												   });
			return menu;
		}
		#endregion

		#region Load resources
		/// <summary>
		/// resName is the full manifest resource name. It is case-sensitive and usually made of the
		/// default namespace, the folder path and the file name, joined by dots.
		/// </summary>
		public static Icon GetIconResource(string resName)
		{
			// The icon is built from the stream of the embedded resource.
			return new Icon(Toolkit.GetResourceStream(resName));
		}
		public static Bitmap GetBitmapResource(string resName)
		{
			return new Bitmap(Toolkit.GetResourceStream(resName));
		}
		public static Cursor GetCursorResource(string resName)
		{
			return new Cursor(Toolkit.GetResourceStream(resName));
		}
		private static Stream GetResourceStream(string resName)
		{
			// GetExecutingAssembly is the assembly that holds Toolkit, so the resources must be
			// embedded there. GetManifestResourceStream returns null when no resource has that
			// name.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(resName);
		}
		#endregion
	
		#region CreateDialog methods
		public static OpenFileDialog CreateOpenFileDialog(string title,bool isMultiSelect)
		{
			// The filter string is display text and a pattern joined by a bar, so the only choice
			// shows every file. With Multiselect on, the caller reads FileNames instead of
			// FileName.
			return new OpenFileDialog()
			{
				Filter="All files|*.*",
				Multiselect=isMultiSelect,
				ShowHelp=true,
				AddExtension=true,
				DereferenceLinks=true,
				SupportMultiDottedExtensions=true,
				Title=title
			};
		}
		public static System.Windows.Forms.FolderBrowserDialog CreateFolderBrowserDialog(string descr)
		{
			// ShowNewFolderButton lets the user create a folder from inside the dialog. descr is
			// shown above the folder tree.
			return new FolderBrowserDialog(){
				Description=descr,
				ShowNewFolderButton=true
		    };
	    }
		public static PrintDialog CreatePrintDialog()
		{
			// UseEXDialog shows the newer Windows-style print dialog. The Allow flags turn on the
			// selection, page range, current page and print-to-file options. ShowHelp adds a Help
			// button that raises HelpRequest.
			return new PrintDialog()
            {
			    AllowSelection = true,
    			AllowSomePages = true,
	    		AllowPrintToFile = true,
		    	AllowCurrentPage = true,
			    ShowHelp = true,
			    ShowNetwork = true,
			    UseEXDialog = true
            };
		}
		public static PrintPreviewDialog CreatePrintPreviewDialog()
		{
			// AutoZoom scales the preview page to fit the window. MinimumSize keeps the window
			// from shrinking below 375x250, and the client area starts at 400x300.
			PrintPreviewDialog ppd=new PrintPreviewDialog();
			ppd.ClientSize = new Size(400, 300);
			ppd.Enabled = true;			
			ppd.ShowIcon = false;
			ppd.Location = new Point(50,50);
			ppd.MinimumSize = new Size(375, 250);
			ppd.PrintPreviewControl.AutoZoom = true;
			return ppd;
		}
		public static PageSetupDialog CreatePageSetupDialog()
		{
			// ShowDialog needs a Document, PageSettings or PrinterSettings assigned first.
			// EnableMetric converts margins shown in millimeters to and from hundredths of an
			// inch.
			return new PageSetupDialog()
			{
				AllowMargins=true,
				AllowOrientation=true,
				AllowPaper=true,
				AllowPrinter=true,
				ShowHelp=true,
				ShowNetwork=true,
				EnableMetric=true
			};
		}
		public static ColorDialog CreateColorDialog()
		{
			// FullOpen opens the custom color section at once; AllowFullOpen keeps it available,
			// and AnyColor shows all available basic colors.
			return new ColorDialog()
			{
				AllowFullOpen=true,
				AnyColor=true,
				FullOpen=true,
				ShowHelp=true
			};
		}
		public static FontDialog CreateFontDialog()
		{
			// ShowEffects adds the strikeout, underline and color choices.
			return new FontDialog()
			{
				ShowEffects=true
			};
		}
		public static SaveFileDialog CreateSaveFileDialog(string title)
		{
			// The filter offers every file. SupportMultiDottedExtensions treats names such as
			// a.tar.gz as one extension.
			return new SaveFileDialog()
			{
				ShowHelp=true,
				Title=title,
				AddExtension=true,
				SupportMultiDottedExtensions=true,
				Filter="All files|*.*"
			};
		}

		#endregion
    }
}
