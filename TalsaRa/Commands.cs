/*
 * Builds the program's catalogue of UI commands as public static readonly Command fields. Each
 * field gets a name, two descriptive strings, an optional image read from an embedded resource,
 * and a key combination. When Commands is first touched, C# runs every field initializer in
 * declaration order, so every image is loaded at that moment. The static constructor then walks
 * the public static fields by reflection and records each command's Text and Description under its
 * Name. GetDefault hands those recorded strings back by Name, so callers can recover what each
 * command held when the type was initialized.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
namespace TalsaRa
{
	/// <summary>
	/// Static holder with no instances. All its state is built during type initialization, before
	/// any caller can read a field or call GetDefault.
	/// </summary>
	public static class Commands
	{
		/// <summary>
		/// Maps a command's Name to a two-element array: Text at index 0, Description at index 1.
		/// It is private, so the BindingFlags.Public scan in the static constructor skips it. It is
		/// written only in that constructor and read only by GetDefault.
		/// </summary>
		private static Dictionary<string, string[]> CommandStrings = new Dictionary<string, string[]>();
		/// <summary>
		/// File, like Edit, Tools, Slide, View, Settings, Window and Help further down, passes a
		/// null image and Keys.None. Entries with an image build the resource name as
		/// ProgramInfo.AssemblyName plus ".Resources." plus the file name, and that string must
		/// match the embedded resource name exactly, extension included.
		/// </summary>
		public static readonly Command File				= new Command("File", 					"File menu",						"&File", 						(Image)	null, 																												Keys.None);
		/// <summary>
		/// This image goes through the icon loader and then ToBitmap, while .bmp, .png and .jpg
		/// files go through the bitmap loader. If any loader call in these initializers throws,
		/// type initialization fails and every later use of Commands raises
		/// TypeInitializationException.
		/// </summary>
		public static readonly Command FileNew			= new Command("FileNew",				"Create new document",				"&New", 						(Image)	Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.NewImage.ico").ToBitmap(),								Keys.N		|	Keys.Control);
		public static readonly Command FileOpen			= new Command("FileOpen",				"Open document(s)",					"&Open", 						(Image)	Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.OpenDoc.bmp"),											Keys.O		|	Keys.Control);
		/// <summary>
		/// Uses the same image resource and the same Ctrl+O combination as FileOpen. The two
		/// commands differ only in their name and text strings.
		/// </summary>
		public static readonly Command FileOpenFile	= new Command("FileOpenFile",			"Open document",					"File(s)...",					(Image)	Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.OpenDoc.bmp"),											Keys.O		|	Keys.Control);
		public static readonly Command FileOpenDir		= new Command("FileOpenDir",			"Open documents in directory",		"Directory...",					(Image)	Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.OpenDir.jpg"),											Keys.D		|	Keys.Control);
		public static readonly Command FileOpenWeb		= new Command("FileOpenWeb",			"Open documents from web",			"From Web...",					(Image)	Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.Globe.ico").ToBitmap(),									Keys.W		|	Keys.Control);
		/// <summary>
		/// One initializer split over two lines. The second line carries the text string, the
		/// scanner icon and Keys.None.
		/// </summary>
		public static readonly Command FileOpenWIA		= new Command("FileOpenWIA",			"Open documents from scanner or camera",
																														"From scanner or camera...",		(Image)  Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.Scanner.ico").ToBitmap(),								Keys.None);
		public static readonly Command FileClose		= new Command("FileClose",				"Close document",					"&Close",						(Image)	Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.CloseDoc.ico").ToBitmap(),								Keys.R		|	Keys.Control);
		public static readonly Command FileCloseAll		= new Command("FileCloseAll",			"Close all documents",				"&Close all",					(Image)	null,																												Keys.None);
		/// <summary>
		/// The long field name forces the initializer onto the next line. Its arguments follow the
		/// same five-part pattern as the fields above.
		/// </summary>
		public static readonly Command FileCloseAllButThisOne
														= new Command("FileCloseAllButThisOne",	"Close all but this",				"&Close all but this one",		(Image)	null,																												Keys.None);
		/// <summary>
		/// Key values combine with bitwise OR, so Keys.S | Keys.Control is the letter S plus the
		/// Control modifier flag, read as Ctrl+S.
		/// </summary>
		public static readonly Command FileSave			= new Command("FileSave",				"Save document",					"&Save",						(Image)	Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Save.bmp"),											Keys.S		|	Keys.Control);
		public static readonly Command FileSaveAs		= new Command("FileSaveAs",				"Save document as...",				"Save as...",					(Image) null,																												Keys.None);
		public static readonly Command FileSaveAll		= new Command("FileSaveAll",			"Save all documents",				"&Save all",					(Image)	Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.SaveAll.bmp"),										Keys.None);
		public static readonly Command FilePageSetup	= new Command("FilePageSetup",			"Open page setup dialog",			"Page setup...",				(Image)	Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.PageSetup.png"),										Keys.None);
		public static readonly Command FilePrint		= new Command("FilePrint",				"Print document",					"&Print...",					(Image)	Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Print.png"),											Keys.P		|	Keys.Control);
		public static readonly Command FilePrintPreview = new Command("FilePrintPreview",		"Open preview dialog",				"Print preview",				(Image)	Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.PrintPreview.png"),									Keys.None);
		public static readonly Command FileExit			= new Command("FileExit",				"Exit",								"&Exit",  						(Image)	null,																												Keys.Q		|	Keys.Control);
		/// <summary>
		/// Opens the Edit group. Undo, redo and clipboard entries use the usual Ctrl+Z, Ctrl+Y,
		/// Ctrl+X, Ctrl+C and Ctrl+V combinations, and EditClearClipboard has no shortcut.
		/// </summary>
		public static readonly Command Edit				= new Command("Edit",					"Edit document",					"&Edit",						(Image) null,																												Keys.None);
		public static readonly Command EditUndo			= new Command("EditUndo",				"Undo changes",						"&Undo",						(Image)	Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Undo.jpg"),											Keys.Z		|	Keys.Control);
		public static readonly Command EditRedo			= new Command("EditRedo",				"Redo changes",						"&Redo",						(Image)	Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Redo.jpg"),											Keys.Y		|	Keys.Control);
		public static readonly Command EditCut			= new Command("EditCut",				"Cut from document",				"Cut",							(Image)	Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.Cut.ico").ToBitmap(),									Keys.X		|	Keys.Control);
		public static readonly Command EditCopy			= new Command("EditCopy",				"Copy from document",				"Copy",							(Image)	Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.Copy.ico").ToBitmap(),									Keys.C		|	Keys.Control);
		public static readonly Command EditPaste		= new Command("EditPaste",				"Paste to document",				"Paste",						(Image)	Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.Paste.ico").ToBitmap(),									Keys.V		|	Keys.Control);
		public static readonly Command EditClearClipboard	= new Command("EditClearClipboard",	"Clear clipboard",					"Clear clipboard",				(Image)	null,																												Keys.None);
		
		/// <summary>
		/// Tool-selection commands from here to ToolsPicture carry an image but no key combination.
		/// </summary>
		public static readonly Command Tools = new Command("Tools", "Tools", "&Tools", (Image)null, Keys.None);
		public static readonly Command ToolsPointer = new Command("ToolsPointer", "Pointer", "Pointer", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Pointer.png"), Keys.None);
		public static readonly Command ToolsPen = new Command("ToolsPen", "Pen", "Pen", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Pen.bmp"), Keys.None);
		public static readonly Command ToolsHighlighter = new Command("ToolsHighlighter", "Highlighter", "Highlighter", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Brush.png"), Keys.None);
		public static readonly Command ToolsRegion = new Command("ToolsRegion", "Region", "Region", (Image)Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.Region.ico").ToBitmap(), Keys.None);
		public static readonly Command ToolsEraser = new Command("ToolsEraser", "Eraser", "Eraser", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Eraser.bmp"), Keys.None);
		public static readonly Command ToolsEraseAll = new Command("ToolsEraseAll", "Erase all", "Erase all", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.EraseAll.bmp"), Keys.None);
		public static readonly Command ToolsLine = new Command("ToolsLine", "Line", "Line", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Line.bmp"), Keys.None);
		public static readonly Command ToolsLines = new Command("ToolsLines", "Lines", "Lines", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Polygon.png"), Keys.None);
		public static readonly Command ToolsCurve = new Command("ToolsCurve", "Curve", "Curve", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Curve.png"), Keys.None);
		/// <summary>
		/// Loads the same Curve.png resource as ToolsCurve through a separate loader call.
		/// </summary>
		public static readonly Command ToolsBezier = new Command("ToolsBezier", "Bezier", "Bezier", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Curve.png"), Keys.None);
		public static readonly Command ToolsText = new Command("ToolsText", "Text", "Text", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Text.bmp"), Keys.None);
		public static readonly Command ToolsRectangle = new Command("ToolsRectangle", "Rectangle", "Rectangle", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Rectangle.bmp"), Keys.None);
		public static readonly Command ToolsEllipse = new Command("ToolsEllipse", "Ellipse", "Ellipse", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Ellipse.bmp"), Keys.None);
		public static readonly Command ToolsPicture = new Command("ToolsPicture", "Picture", "Picture", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Picture.png"), Keys.None);

		/// <summary>
		/// Object commands below use Alt-based combinations, plus the bare Delete key for
		/// ToolsObjectsDelete and Delete with Alt for ToolsObjectsDeleteAll.
		/// </summary>
		public static readonly Command ToolsObjects = new Command("ToolsObjects", "Objects", "Objects", (Image)null, Keys.None);
		public static readonly Command ToolsObjectsSelectAll = new Command("ToolsObjectsSelectAll", "Select all objects", "Select all", (Image)null, Keys.S | Keys.Alt);
		public static readonly Command ToolsObjectsUnselectAll = new Command("ToolsObjectsUnselectAll", "Unselect all objects", "Unselect all", (Image)null, Keys.D | Keys.Alt);
		public static readonly Command ToolsObjectsDelete = new Command("ToolsObjectsDelete", "Delete selected objects", "Delete", (Image)null, Keys.Delete);
		public static readonly Command ToolsObjectsDeleteAll = new Command("ToolsObjectsDeleteAll", "Delete all objects", "Delete all", (Image)null, Keys.Delete | Keys.Alt);
		public static readonly Command ToolsObjectsToFront = new Command("ToolsObjectsToFront", "Move selected objects to front", "Move to front", (Image)null, Keys.F | Keys.Alt);
		public static readonly Command ToolsObjectsToBack = new Command("ToolsObjectsToBack", "Move selected objects to back", "Move to back", (Image)null, Keys.B | Keys.Alt);
		/// <summary>
		/// Passes an untyped null for the image, as many later fields do, where earlier fields
		/// write (Image)null.
		/// </summary>
		public static readonly Command ToolsObjectsRotate = new Command("ToolsObjectsRotate", "Rotate objects", "Rotate", null, Keys.None);
		/// <summary>
		/// Alt+L here and Alt+R on the next line are the same combinations given to SlideRotateLeft
		/// and SlideRotateRight further down.
		/// </summary>
		public static readonly Command ToolsObjectsRotateLeft = new Command("ToolsObjectsRotateLeft", "Rotate objects to left", "Left", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.RotateLeft.png"), Keys.L | Keys.Alt);
		public static readonly Command ToolsObjectsRotateRight = new Command("ToolsObjectsRotateRight", "Rotate objects to right", "Right", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.RotateRight.png"), Keys.R | Keys.Alt);
		public static readonly Command ToolsObjectsRotateCustom = new Command("ToolsObjectsRotateCustom", "Rotate objects to custom angle", "Custom...", null, Keys.None);

		/// <summary>
		/// The text strings in this group spell the member names of
		/// System.Drawing.Drawing2D.SmoothingMode. They are plain strings, and nothing here
		/// converts them to enum values.
		/// </summary>
		public static readonly Command ToolsSmoothing = new Command("ToolsSmoothing", "Set smoothing", "Smoothing", null, Keys.None);
		public static readonly Command ToolsSmoothingAntiAlias = new Command("ToolsSmoothingAntiAlias", "Set antialias smoothing mode", "AntiAlias", null, Keys.None);
		public static readonly Command ToolsSmoothingDefault = new Command("ToolsSmoothingDefault", "Set default smoothing mode", "Default", null, Keys.None);
		public static readonly Command ToolsSmoothingHighQuality = new Command("ToolsSmoothingHighQuality", "Set high quality smoothing mode", "HighQuality", null, Keys.None);
		public static readonly Command ToolsSmoothingHighSpeed = new Command("ToolsSmoothingHighSpeed", "Set high speed smoothing mode", "HighSpeed", null, Keys.None);
		public static readonly Command ToolsSmoothingNone = new Command("ToolsSmoothingNone", "Set none smoothing mode", "None", null, Keys.None);

		/// <summary>
		/// Likewise, these text strings spell InterpolationMode member names, from Bicubic to
		/// NearestNeighbor, as plain strings only.
		/// </summary>
		public static readonly Command ToolsInterpolation = new Command("ToolsInterpolation", "Set interpolation mode", "Interpolation", null, Keys.None);
		public static readonly Command ToolsInterpolationBicubic = new Command("ToolsInterpolationBicubic", "Set bicubic interpolation mode", "Bicubic", null, Keys.None);
		public static readonly Command ToolsInterpolationBilinear = new Command("ToolsInterpolationBilinear", "Set bilinear interpolation mode", "Bilinear", null, Keys.None);
		public static readonly Command ToolsInterpolationDefault = new Command("ToolsInterpolationDefault", "Set default interpolation mode", "Default", null, Keys.None);
		public static readonly Command ToolsInterpolationHigh = new Command("ToolsInterpolationHigh", "Set high interpolation mode", "High", null, Keys.None);
		public static readonly Command ToolsInterpolationHighQualityBicubic = new Command("ToolsInterpolationHighQualityBicubic", "Set high quality bicubic interpolation mode", "HighQualityBicubic", null, Keys.None);
		public static readonly Command ToolsInterpolationHighQualityBilinear = new Command("ToolsInterpolationHighQualityBilinear", "Set high quality bilinear interpolation mode", "HighQualityBilinear", null, Keys.None);
		public static readonly Command ToolsInterpolationLow = new Command("ToolsInterpolationLow", "Set low interpolation mode", "Low", null, Keys.None);
		public static readonly Command ToolsInterpolationNearestNeighbor = new Command("ToolsInterpolationNearestNeighbor", "Set nearest neighbor interpolation mode", "NearestNeighbor", null, Keys.None);
		
		/// <summary>
		/// The zoom commands each load a PNG image and have no key combination.
		/// </summary>
		public static readonly Command ToolsZoomIn = new Command("ToolsZoomIn", "Slide zoom in", "Zoom in", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.ZoomIn.png"), Keys.None);
		public static readonly Command ToolsZoomOut = new Command("ToolsZoomOut", "Slide zoom out", "Zoom out", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.ZoomOut.png"), Keys.None);
		public static readonly Command ToolsZoomNon = new Command("ToolsZoomNon", "Slide zoom non", "Non zoom", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.ZoomNon.png"), Keys.None);
		
		/// <summary>
		/// The Slide group starts with a null-image parent entry, followed by view-mode, replace,
		/// insert, remove, resize, rotate, navigation and show commands.
		/// </summary>
		public static readonly Command Slide = new Command("Slide", "Slide", "Slide", null, Keys.None);
		public static readonly Command SlideViewMode = new Command("SlideViewMode", "Change slide view mode", "View mode", (Image)Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.ViewMode.ico").ToBitmap(), Keys.None);
		public static readonly Command SlideViewModeStretch = new Command("SlideViewModeStretch", "Stretch slide view mode", "Fit to visible", null, Keys.None);
		public static readonly Command SlideViewModeZoom = new Command("SlideViewModeZoom", "Zoom slide view mode", "Fit to page", null, Keys.None);
		public static readonly Command SlideReplace = new Command("SlideReplace", "Replace slide", "Replace", null, Keys.None);
		public static readonly Command SlideReplaceByBlank = new Command("SlideReplaceByBlank", "Replace by blank slide", "By blank slide", null, Keys.None);
		public static readonly Command SlideReplaceByExisting = new Command("SlideReplaceByExisting", "Replace by existing slide", "By existing slide...", null, Keys.None);
		public static readonly Command SlideReplaceByWeb = new Command("SlideReplaceByWeb", "Replace by web source", "By web source...", null, Keys.None);
		public static readonly Command SlideReplaceBySnapShot = new Command("SlideReplaceBySnapShot", "Replace by snapshot", "By snapshot", null, Keys.None);
		/// <summary>
		/// The first argument here is not the same string as the field name. GetDefault is keyed by
		/// whatever Command.Name returns, not by the C# field name, so callers must pass that Name.
		/// </summary>
		public static readonly Command SlideReplaceByCapturing = new Command("SlideRepaceByCapturing", "Replace by capturing", "By capturing", null, Keys.None);
		
		/// <summary>
		/// The insert variants cover four sources (blank, existing, web, snapshot, capturing), each
		/// paired with first, last, before and after. Only the SlideInsert entry itself has an
		/// image.
		/// </summary>
		public static readonly Command SlideInsert = new Command("SlideInsert", "Insert slide", "Insert", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.Insert.bmp"), Keys.None);
		public static readonly Command SlideInsertBlankFirst = new Command("SlideInsertBlankFirst", "Insert blank slide as first", "Blank slide as first", null, Keys.None);
		public static readonly Command SlideInsertBlankLast = new Command("SlideInsertBlankLast", "Insert blank slide as last", "Blank slide as last", null, Keys.None);
		public static readonly Command SlideInsertBlankBefore = new Command("SlideInsertBlankBefore", "Insert blank slide before", "Blank slide before", null, Keys.None);
		public static readonly Command SlideInsertBlankAfter = new Command("SlideInsertBlankAfter", "Insert blank slide after", "Blank slide after", null, Keys.None);
		public static readonly Command SlideInsertExistingFirst = new Command("SlideInsertExistingFirst", "Insert existing slide as first", "Existing slide as first...", null, Keys.None);
		public static readonly Command SlideInsertExistingLast = new Command("SlideInsertExistingLast", "Insert existing slide as last", "Existing slide as last...", null, Keys.None);
		public static readonly Command SlideInsertExistingBefore = new Command("SlideInsertExistingBefore", "Insert existing slide before", "Existing slide before...", null, Keys.None);
		public static readonly Command SlideInsertExistingAfter = new Command("SlideInsertExistingAfter", "Insert existing slide after", "Existing slide after...", null, Keys.None);
		public static readonly Command SlideInsertWebFirst = new Command("SlideInsertWebFirst", "Insert web source as first", "Web source as first...", null, Keys.None);
		public static readonly Command SlideInsertWebLast = new Command("SlideInsertWebLast", "Insert web source as last", "Web source as last...", null, Keys.None);
		public static readonly Command SlideInsertWebBefore = new Command("SlideInsertWebBefore", "Insert web source before", "Web source before...", null, Keys.None);
		public static readonly Command SlideInsertWebAfter = new Command("SlideInsertWebAfter", "Insert web source after", "Web source after...", null, Keys.None);
		public static readonly Command SlideInsertSnapShotFirst = new Command("SlideInsertSnapShotFirst", "Insert snapshot as first", "Snapshot as first", null, Keys.None);
		public static readonly Command SlideInsertSnapShotLast = new Command("SlideInsertSnapShotLast", "Insert snapshot as last", "Snapshot as last", null, Keys.None);
		public static readonly Command SlideInsertSnapShotBefore = new Command("SlideInsertSnapShotBefore", "Insert snapshot before", "Snapshot before", null, Keys.None);
		public static readonly Command SlideInsertSnapShotAfter = new Command("SlideInsertSnapShotAfter", "Insert snapshot after", "Snapshot after", null, Keys.None);
		public static readonly Command SlideInsertCapturingFirst = new Command("SlideInsertCapturingFirst", "Insert capturing as first", "Capturing as first", null, Keys.None);
		public static readonly Command SlideInsertCapturingLast = new Command("SlideInsertCapturingLast", "Insert capturing as last", "Capturing as last", null, Keys.None);
		public static readonly Command SlideInsertCapturingBefore = new Command("SlideInsertCapturingBefore", "Insert capturing before", "Capturing before", null, Keys.None);
		public static readonly Command SlideInsertCapturingAfter = new Command("SlideInsertCapturingAfter", "Insert capturing after", "Capturing after", null, Keys.None);
		
		/// <summary>
		/// Only this parent entry loads an image. The six variants below pass null and Keys.None.
		/// </summary>
		public static readonly Command SlideRemove = new Command("SlideRemove", "Remove slide", "Remove", (Image)Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.Remove.ico").ToBitmap(), Keys.None);
		/// <summary>
		/// The first argument (…Begin) differs from the field name (…First), and the next field
		/// does the same with …End and …Last. Lookups through GetDefault go by the Name, not the
		/// field.
		/// </summary>
		public static readonly Command SlideRemoveFirst = new Command("SlideRemoveBegin", "Remove begin slide", "Begin slide", null, Keys.None);
		public static readonly Command SlideRemoveLast = new Command("SlideRemoveEnd", "Remove end slide", "End slide", null, Keys.None);
		public static readonly Command SlideRemoveCurrent = new Command("SlideRemoveCurrent", "Remove current (selected) slide(s)", "Current (selected) slide(s)", null, Keys.None);
		public static readonly Command SlideRemoveBefore = new Command("SlideRemoveBefore", "Remove slide before", "Before slide", null, Keys.None);
		public static readonly Command SlideRemoveAfter = new Command("SlideRemoveAfter", "Remove slide after", "After slide", null, Keys.None);
		public static readonly Command SlideRemoveAll = new Command("SlideRemoveAll", "Remove all slides", "All slides", null, Keys.None);
		
		/// <summary>
		/// The rotate entries below reuse the RotateLeft.png and RotateRight.png resources that the
		/// object-rotate commands also load.
		/// </summary>
		public static readonly Command SlideResize = new Command("SlideResize", "Resize slide", "Resize...", null, Keys.None);
		public static readonly Command SlideRotate = new Command("SlideRotate", "Rotate slide", "Rotate", null, Keys.None);
		public static readonly Command SlideRotateLeft = new Command("SlideRotateLeft", "Rotate slide to left", "Left", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.RotateLeft.png"), Keys.L | Keys.Alt);
		public static readonly Command SlideRotateRight = new Command("SlideRotateRight", "Rotate slide to right", "Right", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.RotateRight.png"), Keys.R | Keys.Alt);
		public static readonly Command SlideRotateCustom = new Command("SlideRotateCustom", "Rotate slide to custom angle", "Custom...", null, Keys.None);
		/// <summary>
		/// The previous and next commands load icons and convert them to bitmaps, like FileNew.
		/// </summary>
		public static readonly Command SlidePrev = new Command("SlidePrev", "Previous slide", "Previous slide", (Image)Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.Prev.ico").ToBitmap(), Keys.None);
		public static readonly Command SlideNext = new Command("SlideNext", "Next slide", "Next slide", (Image)Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.Next.ico").ToBitmap(), Keys.None);
		/// <summary>
		/// Enter combined with Control gives Ctrl+Enter.
		/// </summary>
		public static readonly Command SlideShow = new Command("SlideShow", "Slide show", "Slide show", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.SlideShow.png"), Keys.Enter | Keys.Control);
		public static readonly Command SlideDesktopBackground = new Command("SlideDesktopBackground", "Set as desktop background", "Set as desktop background", null, Keys.None);

		/// <summary>
		/// Each panel toggle below uses a three-part combination, for example Keys.T | Keys.Control
		/// | Keys.Alt, read as Ctrl+Alt+T.
		/// </summary>
		public static readonly Command View = new Command("View", "View", "&View", null, Keys.None);
		public static readonly Command ViewMainMenu = new Command("ViewMainMenu", "Show or hide main menu", "Main menu", null, Keys.M | Keys.Control | Keys.Alt);
		/// <summary>
		/// The first argument ends in "Panels" while the field is ViewPanel, so the dictionary key
		/// is not the field name.
		/// </summary>
		public static readonly Command ViewPanel = new Command("ViewPanels", "Show or hide panels", "Panels", null, Keys.None);
		public static readonly Command ViewToolPanel = new Command("ViewToolPanel", "Show or hide tool panel", "Tool panel", null, Keys.T | Keys.Control | Keys.Alt);
		public static readonly Command ViewSlidePanel = new Command("ViewSlidePanel", "Show or hide slide panel", "Slide panel", null, Keys.L | Keys.Control | Keys.Alt);
		public static readonly Command ViewExplorerPanel = new Command("ViewExplorerPanel", "Show or hide explorer panel", "Explorer panel", null, Keys.E | Keys.Control | Keys.Alt);
		public static readonly Command ViewStatusPanel = new Command("ViewStatusPanel", "Show or hide status panel", "Status panel", null, Keys.S | Keys.Control | Keys.Alt);
		public static readonly Command ViewPaintPanel = new Command("ViewPaintPanel", "Show or hide paint panel", "Paint panel", null, Keys.D | Keys.Control | Keys.Alt);
		
		/// <summary>
		/// SettingsOptions is bound to Ctrl+F5 and SettingsCansel to Ctrl+F10.
		/// </summary>
		public static readonly Command Settings				= new Command("Settings", "Settings", "Settings", (Image)null, Keys.None);
		public static readonly Command SettingsOptions		= new Command("SettingsOptions", "Show options", "Options...", (Image)Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.Options.ico").ToBitmap(), Keys.F5 | Keys.Control);
		public static readonly Command SettingsCansel		= new Command("SettingsCansel", "Cansel current process operations", "Cansel operations", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.ProcessStop.png"), Keys.F10 | Keys.Control);
		
		public static readonly Command Window				= new Command("Window", "Window", "&Window", (Image)null, Keys.None);
		/// <summary>
		/// This field and the next pass "Minimize" and "Maximize" as the first argument, without
		/// the Window prefix used by the field names.
		/// </summary>
		public static readonly Command WindowMinimize		= new Command("Minimize", "Minimize window", "Minimize", (Image)null, Keys.None);
		public static readonly Command WindowMaximize		= new Command("Maximize", "Maximize window", "Maximize", (Image)null, Keys.None);
		public static readonly Command WindowCascade		= new Command("WindowCascade", "Cascade", "Cascade mode", (Image)null, Keys.None);
		public static readonly Command WindowHorizontal		= new Command("WindowHorizontal", "Horizontal mode", "Horizontal", (Image)null, Keys.None);
		public static readonly Command WindowVertical		= new Command("WindowVertical", "Vertical", "Vertical mode", (Image)null, Keys.None);
		
		/// <summary>
		/// HelpContents, HelpIndex and HelpSearch take Ctrl+F1 to Ctrl+F3, while HelpAbout below
		/// takes F1 with no modifier.
		/// </summary>
		public static readonly Command Help					= new Command("Help", "Help", "&Help", (Image)null, Keys.None);
		public static readonly Command HelpContents			= new Command("HelpContents", "Get help contents", "Contents", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.HelpContents.bmp"), Keys.F1 | Keys.Control);
		public static readonly Command HelpIndex			= new Command("HelpIndex", "Get help index", "Index", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.HelpIndex.bmp"), Keys.F2 | Keys.Control);
		public static readonly Command HelpSearch			= new Command("HelpSearch", "Get help search", "Search", (Image)Toolkit.GetIconResource(ProgramInfo.AssemblyName + ".Resources.Search.ico").ToBitmap(), Keys.F3 | Keys.Control);
		public static readonly Command HelpInfo				= new Command("HelpInfo", "System info", "System info...", (Image)null, Keys.None);
		public static readonly Command HelpFeedback			= new Command("HelpFeedback", "Send feedback and desires", "Send feedback and desires...", (Image)null, Keys.None);
		public static readonly Command HelpAbout			= new Command("HelpAbout", "Program information", "About...", (Image)Toolkit.GetBitmapResource(ProgramInfo.AssemblyName + ".Resources.ProgramInfo.png"), Keys.F1);
		/// <summary>
		/// Runs once per process, after every field initializer above has finished, so each public
		/// field already holds a constructed Command when the loop reads it.
		/// </summary>
		static Commands()
		{
			Type type = typeof(Commands);
			Command command;
			// Enumerates only public static fields, so the private dictionary is excluded.
			// GetFields does not promise any particular order.
			foreach(FieldInfo fld in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField))
			{
				// For a static field, GetValue ignores its target, so null is passed. The cast
				// requires every public static field of this class to be a Command. Adding a
				// public static field of another type would make the cast throw here, and the
				// class would fail to initialize.
				command = (Command)(fld.GetValue(null));
				// Assigning through the indexer, rather than calling Add, means two commands
				// reporting the same Name do not throw. The field visited last wins, and that
				// order is not fixed. A null Name would throw ArgumentNullException and abort type
				// initialization.
				CommandStrings[command.Name] = new string[] { command.Text, command.Description };
			}
		}
		/// <summary>
		/// Returns the strings a command held at type initialization, looked up by its Name. Index
		/// 0 is the Text and index 1 is the Description.
		/// </summary>
		public static string[] GetDefault(string name)
		{
			// An unknown name throws KeyNotFoundException, and a null name throws
			// ArgumentNullException. The array returned is the one stored in the dictionary, so a
			// caller that writes into it changes what every later call returns for that name.
			return CommandStrings[name];
		}
	}
}
