using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace TalsaRa
{
    /// <summary>
    /// Options of the drawing tools: the pen, font and fill of new shapes and the rotate angle of objects.
    /// </summary>
    public sealed class DrawOptions : IOptions
    {
        #region Constructors

        /// <summary>
        /// Creates the default drawing options.
        /// </summary>
        public DrawOptions()
        {
            Color = Color.White;
            Width = 1;
            DashStyle = DashStyle.Solid;
            Font = new Font(FontFamily.GenericSansSerif, 12);
            IsFillFigure = false;
            UseCustomRotate = false;
            RotateAngle = 90;
        }

        /// <summary>
        /// Creates a copy of the drawing options.
        /// </summary>
        public DrawOptions(DrawOptions options)
        {
            Color = options.Color;
            Width = options.Width;
            DashStyle = options.DashStyle;
            Font = (Font)options.Font.Clone();
            IsFillFigure = options.IsFillFigure;
            UseCustomRotate = options.UseCustomRotate;
            RotateAngle = options.RotateAngle;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Pen color.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Pen width.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Pen dash style.
        /// </summary>
        public DashStyle DashStyle { get; set; }

        /// <summary>
        /// Font of the text tool.
        /// </summary>
        public Font Font { get; set; }

        /// <summary>
        /// Whether new shapes are filled.
        /// </summary>
        public bool IsFillFigure { get; set; }

        /// <summary>
        /// Whether objects are rotated by <see cref="RotateAngle"/> instead of 90 degrees.
        /// </summary>
        public bool UseCustomRotate { get; set; }

        /// <summary>
        /// Rotate angle of objects, in degrees.
        /// </summary>
        public float RotateAngle { get; set; }

        /// <summary>
        /// A new pen of the current color, width and dash style (the caller owns it).
        /// </summary>
        public Pen Pen
        {
            get { return new Pen(Color, Width) { DashStyle = DashStyle }; }
        }

        #endregion

        #region Methods

        public DrawOptions Clone()
        {
            return new DrawOptions(this);
        }

        IOptions IOptions.Clone()
        {
            return new DrawOptions(this);
        }

        /// <summary>
        /// Loads the drawing options from the application configuration; missing keys keep their defaults.
        /// </summary>
        public static DrawOptions Load()
        {
            DrawOptions options = new DrawOptions();

            ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            AppSettingsReader reader = new AppSettingsReader();

            try
            {
                options.Color = Color.FromArgb((int)reader.GetValue("DrawColor", typeof(int)));
            }
            catch { }
            try
            {
                options.Width = (int)reader.GetValue("DrawWidth", typeof(int));
            }
            catch { }
            try
            {
                options.DashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), (string)reader.GetValue("DrawDashStyle", typeof(string)));
            }
            catch { }
            try
            {
                options.Font = (Font)new FontConverter().ConvertFromInvariantString((string)reader.GetValue("DrawFont", typeof(string)));
            }
            catch { }
            try
            {
                options.IsFillFigure = (bool)reader.GetValue("IsFillFigure", typeof(bool));
            }
            catch { }
            try
            {
                options.UseCustomRotate = (bool)reader.GetValue("UseCustomRotate", typeof(bool));
            }
            catch { }
            try
            {
                options.RotateAngle = (float)reader.GetValue("RotateAngle", typeof(float));
            }
            catch { }

            return options;
        }

        /// <summary>
        /// Saves the drawing options to the application configuration.
        /// </summary>
        public void Save()
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            Set(config, "DrawColor", Color.ToArgb().ToString());
            Set(config, "DrawWidth", Width.ToString());
            Set(config, "DrawDashStyle", DashStyle.ToString());
            Set(config, "DrawFont", new FontConverter().ConvertToInvariantString(Font));
            Set(config, "IsFillFigure", IsFillFigure.ToString());
            Set(config, "UseCustomRotate", UseCustomRotate.ToString());
            Set(config, "RotateAngle", RotateAngle.ToString(CultureInfo.InvariantCulture));

            config.Save(ConfigurationSaveMode.Full);
        }

        static void Set(Configuration config, string key, string value)
        {
            try
            {
                config.AppSettings.Settings[key].Value = value;
            }
            catch
            {
                config.AppSettings.Settings.Add(key, value);
            }
        }

        #endregion
    }
}
