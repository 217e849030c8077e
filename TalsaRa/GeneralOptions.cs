/*
 * Holds four boolean program settings with fixed defaults, can copy itself, and reads and writes
 * them as appSettings entries of the application configuration. Load starts from a default
 * instance and overrides each setting whose key reads as a bool; a missing or unreadable key
 * silently keeps the default. Save updates each key that exists or adds it, then writes the whole
 * configuration file. The same four key names appear in Load and Save, so a new setting has to be
 * added in both, as well as to the constructors.
 */
using System.Configuration;

namespace TalsaRa
{
    /// <summary>
    /// Представляет общие настройки параметров работы программы.
    /// </summary>
    public sealed class GeneralOptions : IOptions
    {
        #region Public constructors

        /// <summary>
        /// Создает экземпляр класса параметров виртуальной доски по заданному экземпляру класса.
        /// </summary>
        /// <param name="options"> Параметры виртуальной доски.</param>
        public GeneralOptions(GeneralOptions options)
        {         
            // Copies every setting. A property left out here would silently reset to its default
            // in each Clone.
            this.AutoReportSend = options.AutoReportSend;
            this.MakeLog = options.MakeLog;
            this.MakeHistory = options.MakeHistory;
            this.OpenSelectOrder = options.OpenSelectOrder;
        }
        
        /// <summary>
        /// Создает экземпляр класса параметров виртуальной доски со значениями по умолчанию.
        /// </summary>
        public GeneralOptions()
        {
            // Load keeps these defaults for any key that is absent or cannot be read as a bool.
            this.AutoReportSend = true;
            this.MakeLog = true;
            this.MakeHistory = true;
            this.OpenSelectOrder = false;
        }

        #endregion
        
        #region Public properties

        /// <summary>
        /// Автоматическая отправка отчета
        /// </summary>
        public bool AutoReportSend
        {
            get;
            set;
        }

        /// <summary>
        /// Создавать лог
        /// </summary>
        public bool MakeLog
        {
            get;
            set;
        }

        /// <summary>
        /// Сохранять историю
        /// </summary>
        public bool MakeHistory
        {
            get;
            set;
        }

        /// <summary>
        /// Спрашивать перед выполнением заказа
        /// </summary>
        public bool OpenSelectOrder
        {
            get;
            set;
        }

        #endregion
      
        #region Public methods

        /// <summary>
        /// Создает копию параметров.
        /// </summary>
        /// <returns></returns>
        public GeneralOptions Clone()
        {
            // The public typed Clone and the explicit IOptions.Clone both go through the copy
            // constructor, so they return equal settings.
            return new GeneralOptions(this);
        }
        
        /// <summary>
        /// Создает копию параметров.
        /// </summary>
        /// <returns></returns>
        IOptions IOptions.Clone()
        {
            return new GeneralOptions(this);
        }

        /// <summary>
        /// Загружает параметры работы программы.
        /// </summary>
        /// <returns> Параметры работы программы.</returns>
        public static GeneralOptions Load()
        {
            GeneralOptions options = new GeneralOptions();
            
            ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // AppSettingsReader.GetValue throws InvalidOperationException when the key is missing
            // or its text cannot be converted to the requested type. The empty catches below turn
            // that into "keep the default".
            AppSettingsReader reader = new AppSettingsReader();

            try
            {
                // Each key has its own try block, so one bad entry does not stop the others from
                // loading.
                options.MakeLog = (bool)reader.GetValue("MakeLog", typeof(bool));
            }
            catch
            {

            }

            try
            {
                options.MakeHistory = (bool)reader.GetValue("MakeHistory", typeof(bool));
            }
            catch
            {

            }

            try
            {
                options.AutoReportSend = (bool)reader.GetValue("AutoReportSend", typeof(bool));
            }
            catch
            {
            }

            try
            {
                options.OpenSelectOrder = (bool)reader.GetValue("OpenSelectOrder", typeof(bool));
            }
            catch
            {
            }
            
            return options;
        }

        /// <summary>
        /// Сохраняет текущие параметры работы программы.
        /// </summary>
        public void Save()
        {
            // Opens the configuration file of the executable itself (ConfigurationUserLevel.None),
            // not a per-user file.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            try
            {
                // The settings indexer returns null for a key that does not exist, so accessing
                // Value throws and the catch adds the key instead. Values are written with
                // bool.ToString as "True" or "False".
                config.AppSettings.Settings["MakeLog"].Value = this.MakeLog.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("MakeLog", this.MakeLog.ToString());
            }

            try
            {
                config.AppSettings.Settings["MakeHistory"].Value = this.MakeHistory.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("MakeHistory", this.MakeHistory.ToString());
            }

            try
            {
                config.AppSettings.Settings["AutoReportSend"].Value = this.AutoReportSend.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("AutoReportSend", this.AutoReportSend.ToString());
            }

            try
            {
                config.AppSettings.Settings["OpenSelectOrder"].Value = this.OpenSelectOrder.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("OpenSelectOrder", this.OpenSelectOrder.ToString());
            }

            // Nothing reaches disk until this call; ConfigurationSaveMode.Full writes all
            // properties, not only the changed ones.
            config.Save(ConfigurationSaveMode.Full);
        }
        #endregion
    }
}
