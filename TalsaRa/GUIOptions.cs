/*
 * Holds window placement, panel visibility and tool state for the main form, and stores them as
 * appSettings entries in the executable's configuration file. Load starts from the defaults of the
 * parameterless constructor and overrides a value only when its key reads and converts. Save
 * writes every value back as a string, updating existing keys and adding missing ones. Setting
 * ToolMode also keeps the Checked state of the matching tool command in step with the current
 * tool.
 */
using System;
using System.Configuration;

using System.Drawing;
using System.Windows.Forms;

using DocOrg;
using DrawLib;

using ToolkitLib;

using ConfigOrg;

namespace TalsaRa
{
	/// <summary>
	/// Class encapsulated GUI properties
	/// </summary>
	public sealed class GUIOptions: IOptions
	{
		public DisplayMode DisplayMode { get; set; }
		
		private ToolMode toolMode;
		public ToolMode ToolMode
		{
			get { return toolMode; }
			// The old tool's command is unchecked before the new value is stored and its command
			// checked. When the value is unchanged, the check undoes the uncheck, so the command
			// stays checked.
			set
			{
				SetToolMode(ToolMode, false);
				toolMode = value;
				SetToolMode(value, true);
			}
		}
		public DrawTool DrawTool { get; set; }

		public FormWindowState WindowState { get; set; }
		public Point WindowLocation { get; set; }
		public Size WindowSize { get; set; }

		public bool PaintToolPanelVisible { get; set; }
		public bool ToolPanelVisible { get; set; }
		public bool SlidePanelVisible { get; set; }
		public bool ExplorerPanelVisible { get; set; }
		public bool StatusPanelVisible { get; set; }
		public DockStyle ToolPanelDock { get; set; }
		
		public Color ThumbPanelBackColor { get; set; }
		
		public GUIOptions()
		{
			// Hand has no case in SetToolMode, so setting it checks no command.
			ToolMode = ToolMode.Hand;
			DisplayMode = DisplayMode.Normal;
			
			WindowState = FormWindowState.Maximized;
			WindowSize = new Size(800, 500);
			WindowLocation = Point.Empty;
			
			// ExplorerPanelVisible is not set here and stays false.
			ToolPanelVisible = PaintToolPanelVisible = StatusPanelVisible = SlidePanelVisible = true;
			ToolPanelDock = DockStyle.Top;
			
			ThumbPanelBackColor = Color.White;
		}
		public GUIOptions(GUIOptions options)
		{
			DisplayMode = options.DisplayMode;
			// Assigning through the property also updates the command check states, so copying
			// options changes the UI as a side effect.
			ToolMode = options.ToolMode;

			WindowState = options.WindowState;
			WindowSize = options.WindowSize;
			WindowLocation = options.WindowLocation;

			ToolPanelVisible = options.ToolPanelVisible;
			ExplorerPanelVisible = options.ExplorerPanelVisible;
			PaintToolPanelVisible = options.PaintToolPanelVisible;
			StatusPanelVisible = options.StatusPanelVisible;
			SlidePanelVisible = options.SlidePanelVisible;
			
			ToolPanelDock = options.ToolPanelDock;
			
			ThumbPanelBackColor = options.ThumbPanelBackColor;
		}

		public GUIOptions Clone()
		{
			return new GUIOptions(this);
		}
		/// <summary>
		/// The interface Clone returns the same kind of copy as the public Clone.
		/// </summary>
		IOptions IOptions.Clone()
		{
			return new GUIOptions(this);
		}

		public static GUIOptions Load()
		{
			GUIOptions options = new GUIOptions();
			
			System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			
			AppSettingsReader ar = new AppSettingsReader();

			// Each key has its own try block. A key that is absent or fails to convert keeps its
			// default without affecting the others.
			try
			{
				options.WindowState = (FormWindowState)
					Enum.Parse(typeof(FormWindowState), (string)ar.GetValue("WindowState", typeof(string)));
			}
			catch { }
			try
			{
				// X and Y share one block, so if either fails the location stays Point.Empty.
				options.WindowLocation = new Point(
					(int)ar.GetValue("WindowLocationX", typeof(int)),
					(int)ar.GetValue("WindowLocationY", typeof(int))
				);
			}
			catch { }
			try
			{
				options.WindowSize = new Size(
					(int)ar.GetValue("WindowWidth", typeof(int)),
					(int)ar.GetValue("WindowHeight", typeof(int))
				);
			}
			catch { }
			
			try
			{
				options.ToolPanelVisible = (bool)ar.GetValue("ToolPanelVisible", typeof(bool));
			}
			catch { }
			try
			{
				options.StatusPanelVisible = (bool)ar.GetValue("StatusPanelVisible", typeof(bool));
			}
			catch { }
			try
			{
				options.PaintToolPanelVisible = (bool)ar.GetValue("PaintToolPanelVisible", typeof(bool));
			}
			catch { }
			try
			{
				options.SlidePanelVisible = (bool)ar.GetValue("SlidePanelVisible", typeof(bool));
			}
			catch { }
			try
			{
				options.ExplorerPanelVisible = (bool)ar.GetValue("ExplorerPanelVisible", typeof(bool));
			}
			catch { }
			
			try
			{
				// Enums are stored by name (Save uses ToString) and parsed back with Enum.Parse.
				options.ToolPanelDock = (DockStyle)
					Enum.Parse(typeof(DockStyle), (string)ar.GetValue("ToolPanelDock", typeof(string)));
			}
			catch { }

			try
			{
				// The colour is stored as a signed ARGB integer, the form Save writes with ToArgb;
				// opaque white is stored as -1.
				options.ThumbPanelBackColor = Color.FromArgb((int)ar.GetValue("ThumbPanelBackColor", typeof(int)));
			}
			catch { }

			return options;
		}
		public void Save()
		{
			System.Configuration.Configuration conf = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

			// The indexer yields null for a missing key, so setting .Value throws and the catch
			// adds the key instead. This makes each block an update-or-add.
			try
			{
				conf.AppSettings.Settings["WindowState"].Value = WindowState.ToString();
			}
			catch
			{
				conf.AppSettings.Settings.Add("WindowState", WindowState.ToString());
			}
			try
			{
				conf.AppSettings.Settings["WindowLocationX"].Value = WindowLocation.X.ToString();
			}
			catch
			{
				conf.AppSettings.Settings.Add("WindowLocationX", WindowLocation.X.ToString());
			}
			try
			{
				conf.AppSettings.Settings["WindowLocationY"].Value = WindowLocation.Y.ToString();
			}
			catch
			{
				conf.AppSettings.Settings.Add("WindowLocationY", WindowLocation.Y.ToString());
			}
			try
			{
				conf.AppSettings.Settings["WindowWidth"].Value = WindowSize.Width.ToString();
			}
			catch
			{
				conf.AppSettings.Settings.Add("WindowWidth", WindowSize.Width.ToString());
			}
			try
			{
				conf.AppSettings.Settings["WindowHeight"].Value = WindowSize.Height.ToString();
			}
			catch
			{
				conf.AppSettings.Settings.Add("WindowHeight", WindowSize.Height.ToString());
			}
			
			try
			{
				// Booleans are written as "True" or "False", which AppSettingsReader in Load
				// converts back to bool.
				conf.AppSettings.Settings["ToolPanelVisible"].Value = ToolPanelVisible.ToString();
			}
			catch
			{
				conf.AppSettings.Settings.Add("ToolPanelVisible", ToolPanelVisible.ToString());
			}
			try
			{
				conf.AppSettings.Settings["StatusPanelVisible"].Value = StatusPanelVisible.ToString();
			}
			catch
			{
				conf.AppSettings.Settings.Add("StatusPanelVisible", StatusPanelVisible.ToString());
			}
			
			try
			{
				conf.AppSettings.Settings["ToolPanelDock"].Value = ToolPanelDock.ToString();
			}
			catch
			{
				conf.AppSettings.Settings.Add("ToolPanelDock", ToolPanelDock.ToString());
			}
			
			try
			{
				conf.AppSettings.Settings["PaintToolPanelVisible"].Value = PaintToolPanelVisible.ToString();
			}
			catch
			{
				conf.AppSettings.Settings.Add("PaintToolPanelVisible", PaintToolPanelVisible.ToString());
			}
			try
			{
				conf.AppSettings.Settings["SlidePanelVisible"].Value = SlidePanelVisible.ToString();
			}
			catch
			{
				conf.AppSettings.Settings.Add("SlidePanelVisible", SlidePanelVisible.ToString());
			}
			try
			{
				conf.AppSettings.Settings["ExplorerPanelVisible"].Value = ExplorerPanelVisible.ToString();
			}
			catch
			{
				conf.AppSettings.Settings.Add("ExplorerPanelVisible", ExplorerPanelVisible.ToString());
			}
			
			try
			{
				conf.AppSettings.Settings["ThumbPanelBackColor"].Value = ThumbPanelBackColor.ToArgb().ToString();
			}
			catch
			{
				conf.AppSettings.Settings.Add("ThumbPanelBackColor", ThumbPanelBackColor.ToArgb().ToString());
			}
			
			// Nothing reaches the file until this call, and Full mode writes all properties of the
			// configuration.
			conf.Save(ConfigurationSaveMode.Full);
		}

		/// <summary>
		/// Sets Checked on the command for one tool mode. Modes without a case, such as Hand, are
		/// ignored.
		/// </summary>
		static void SetToolMode(ToolMode toolMode, bool isSet)
		{
			switch (toolMode)
			{
				case ToolMode.Pointer:
					Commands.ToolsPointer.Checked = isSet;
					break;
				case ToolMode.Pen:
					Commands.ToolsPen.Checked = isSet;
					break;
				case ToolMode.Highlighter:
					Commands.ToolsHighlighter.Checked = isSet;
					break;
				case ToolMode.Eraser:
					Commands.ToolsEraser.Checked = isSet;
					break;
				case ToolMode.Region:
					Commands.ToolsRegion.Checked = isSet;
					break;
				case ToolMode.Text:
					Commands.ToolsText.Checked = isSet;
					break;
				case ToolMode.Line:
					Commands.ToolsLine.Checked = isSet;
					break;
				case ToolMode.Lines:
					Commands.ToolsLines.Checked = isSet;
					break;
				case ToolMode.Curve:
					Commands.ToolsCurve.Checked = isSet;
					break;
				case ToolMode.Bezier:
					Commands.ToolsBezier.Checked = isSet;
					break;
				case ToolMode.Rectangle:
					Commands.ToolsRectangle.Checked = isSet;
					break;
				case ToolMode.Ellipse:
					Commands.ToolsEllipse.Checked = isSet;
					break;
				case ToolMode.Picture:
					Commands.ToolsPicture.Checked = isSet;
					break;
				case ToolMode.ZoomIn:
					Commands.ToolsZoomIn.Checked = isSet;
					break;
				case ToolMode.ZoomOut:
					Commands.ToolsZoomOut.Checked = isSet;
					break;
				default:
					break;
			}
		}
	}
}
