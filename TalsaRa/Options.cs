namespace TalsaRa
{
    #region Using Directives

    using System.Configuration;

    #endregion

    /// <summary>
    /// Application options.
    /// </summary>
    public sealed class Options
    {
        #region Properties

        /// <summary>
        /// General options.
        /// </summary>
        public GeneralOptions GeneralOptions { get; private set; }
    
        /// <summary>
        /// Draw options.
        /// </summary>
        public DrawOptions DrawOptions { get; private set; }

        /// <summary>
        /// GUI Options.
        /// </summary>
        public GUIOptions GUIOptions { get; private set; }
        
        /// <summary>
        /// Slide Options.
        /// </summary>
        public SlideOptions SlideOptions { get; private set; }

        /// <summary>
        /// Locale options.
        /// </summary>
        public LocaleOptions LocaleOptions { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs default options.
        /// </summary>
        public Options( )
        {
            GeneralOptions = new GeneralOptions( );
            DrawOptions = new DrawOptions( );
            GUIOptions = new GUIOptions( );
            SlideOptions = new SlideOptions( );
            LocaleOptions = new LocaleOptions( );
        }

        /// <summary>
        /// Constructs the options clone.
        /// </summary>
        public Options( Options options )
        {
            GeneralOptions = options.GeneralOptions.Clone( );
            DrawOptions = options.DrawOptions.Clone( );
            GUIOptions = options.GUIOptions.Clone( );
            SlideOptions = options.SlideOptions.Clone( );
            LocaleOptions = options.LocaleOptions.Clone( );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a copy of the current instance of options with the same property values.
        /// </summary>
        public Options Clone( )
        {
            return new Options( this );
        }

        /// <summary>
        /// Load all options.
        /// </summary>
        public static Options Load( )
        {
            Options options = new Options( );

            ConfigurationManager.OpenExeConfiguration( ConfigurationUserLevel.None );
            AppSettingsReader reader = new AppSettingsReader( );

            options.GeneralOptions = GeneralOptions.Load( );
            options.DrawOptions = DrawOptions.Load( );
            options.GUIOptions = GUIOptions.Load( );
            options.SlideOptions = SlideOptions.Load( );
            options.LocaleOptions = LocaleOptions.Load( );

            return options;
        }

        /// <summary>
        /// Save all options.
        /// </summary>
        public void Save( )
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration( ConfigurationUserLevel.None );
            config.Save( ConfigurationSaveMode.Full );

            GeneralOptions.Save( );
            DrawOptions.Save( );
            GUIOptions.Save( );
            SlideOptions.Save( );
            LocaleOptions.Save( );
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets help document path.
        /// </summary>
        /// <value>Help document path.</value>
        public string HelpPath
        {
            get { return System.IO.Path.Combine( System.Windows.Forms.Application.StartupPath, "Help (English).chm" ); }
        }

        #endregion
    }
}
