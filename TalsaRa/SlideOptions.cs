/*
 * Holds the slide show settings: defaults come from the parameterless constructor, both Clone
 * methods use the copy constructor, and the values are stored in the application's appSettings.
 * Load starts from the defaults and overwrites each property whose key can be read and converted,
 * so a missing or malformed key keeps only that one default. Save writes every property back,
 * updating existing keys and adding absent ones, then saves the whole configuration. Load and Save
 * must use the same key names, and several of these differ from the property names, such as
 * UseCustomSlideRotate and SlideRotateAngle.
 */
using System.Globalization;
using System.Configuration;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;

namespace TalsaRa
{
    /// <summary>
    /// Класс, представляющий опции слайд-шоу
    /// </summary>
    public sealed class SlideOptions : IOptions
    {
        /// <summary>
        /// Получает или устаналивает цвет границ страницы при показе слайд-шоу
        /// </summary>
        public Color SlideAroundColor { get; set; }
        /// <summary>
        /// Получает или устанавливает цвет фона страницы при показе слайд-шоу
        /// </summary>
        public Color SlideBackColor { get; set; }
        /// <summary>
        /// Получает или устанавливает зацикленность слайд-шоу
        /// </summary>
        public bool LoopSlideShow { get; set; }
        /// <summary>
        /// Устанавливает или возвращает размер страницы и слайда
        /// </summary>
        public Size BlankSlideSize { get; set; }
        /// <summary>
        /// Получает или устанавливает автоматическое воспроизведение слайд-шоу с интервалом slideShowInterval
        /// </summary>
        public bool IsAutoSlideShowPlay { get; set; }
        /// <summary>
        /// Получает или устанавливает время показа страницы в слайд-шоу при автоматическом воспроизведении,
        /// измеряется в миллисекундах
        /// </summary>
        public int SlideShowInterval { get; set; }
        /// <summary>
        /// Получает или устанавливает возможность показа нескольких документов в слайд-шоу
        /// </summary>
        public bool IsMultiDocSlideShow { get; set; }
        /// <summary>
        /// Получает или устанавливает возможность редактирования слайдов в слайд-шоу
        /// </summary>
        public bool IsSlideShowEdit { get; set; }
        /// <summary>
        /// Получает или устанавливает использование случайного порядка перелистывания страниц в слайд-шоу
        /// </summary>
        public bool RandomSlideShow { get; set; }
        /// <summary>
        /// Определяет, разрешается ли клиентской программе до выбора запроса
        /// определить подходящий угол поворота.
        /// </summary>
        public bool UseCustomRotate { get; set; }
        /// <summary>
        /// Получает или устанавливает угол поворота страницы до выполнения запроса.
        /// </summary>
        public float RotateAngle { get; set; }

        /// <summary>
        /// Создает новый экземпляр SlideOptions
        /// </summary>
        public SlideOptions()
        {
            // These defaults apply whenever Load cannot read a key: a 320 by 240 page, no
            // autoplay, looping multi-document playback, one second per slide, black page and
            // border, and a 90 degree angle with custom rotation off.
            BlankSlideSize = new Size(320, 240);
            IsAutoSlideShowPlay = false;
            IsMultiDocSlideShow = true;
            LoopSlideShow = true;
            IsSlideShowEdit = false;
            RandomSlideShow = false;
            SlideShowInterval = 1000;

            SlideBackColor = Color.Black;
            SlideAroundColor = Color.Black;


            UseCustomRotate = false;
            RotateAngle = 90;
        }

        /// <summary>
        /// Создает копию экземпляра SlideOptions
        /// </summary>
        public SlideOptions(SlideOptions options)
        {
            // Copies all eleven properties; Size and Color are value types, so the copy shares no
            // state with the source.
            this.BlankSlideSize = options.BlankSlideSize;
            this.IsAutoSlideShowPlay = options.IsAutoSlideShowPlay;
            this.IsMultiDocSlideShow = options.IsMultiDocSlideShow;
            this.LoopSlideShow = options.LoopSlideShow;
            this.IsSlideShowEdit = options.IsSlideShowEdit;
            this.RandomSlideShow = options.RandomSlideShow;
            this.SlideShowInterval = options.SlideShowInterval;
            this.SlideAroundColor = options.SlideAroundColor;
            this.SlideBackColor = options.SlideBackColor;
            this.UseCustomRotate = options.UseCustomRotate;
            this.RotateAngle = options.RotateAngle;
        }

        /// <summary>
        /// Создает копию экземпляра SlideOptions
        /// </summary>
        public SlideOptions Clone()
        {
            return new SlideOptions(this);
        }

        /// <summary>
        /// The interface version returns the same kind of copy, so callers that hold only an
        /// IOptions still get an independent SlideOptions.
        /// </summary>
        IOptions IOptions.Clone()
        {
            return new SlideOptions(this);
        }

        /// <summary>
        /// Выполняет загрузку опций слайд-шоу из файла конфигурации приложения
        /// </summary>
        /// <returns>Загруженный экземпляр класса SlideOptions, либо экземпляр, загруженный по умолчанию</returns>
        public static SlideOptions Load()
        {
            // Starts from the defaults so that each failed read below still leaves a usable value.
            SlideOptions options = new SlideOptions();
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            AppSettingsReader reader = new AppSettingsReader();
            //------------------------
            try
            {
                // Width and height share one try block, so if either key fails, both keep the 320
                // by 240 default.
                options.BlankSlideSize = new Size((int)reader.GetValue("BlankSlideWidth", typeof(int)),
                                                  (int)reader.GetValue("BlankSlideHeight", typeof(int)));
            }
            catch { }
            //----------------
            try
            {
                // AppSettingsReader.GetValue throws when a key is absent or its text cannot be
                // converted to the requested type; the empty catch keeps the current value and
                // moves on to the next key.
                options.IsAutoSlideShowPlay = (bool)reader.GetValue("IsAutoSlideShowPlay", typeof(bool));
            }
            catch { }
            //----------------
            try
            {
                options.IsMultiDocSlideShow = (bool)reader.GetValue("IsMultiDocSlideShow", typeof(bool));
            }
            catch { }
            //----------------
            try
            {
                options.LoopSlideShow = (bool)reader.GetValue("LoopSlideShow", typeof(bool));
            }
            catch { }
            try
            {
                options.RandomSlideShow = (bool)reader.GetValue("RandomSlideShow", typeof(bool));
            }
            catch { }
            //----------------
            try
            {
                options.IsSlideShowEdit = (bool)reader.GetValue("IsSlideShowEdit", typeof(bool));
            }
            catch { }
            //----------------
            try
            {
                // The interval is in milliseconds, so a stored value of 2500 shows each page for
                // 2.5 seconds.
                options.SlideShowInterval = (int)reader.GetValue("SlideShowInterval", typeof(int));
            }
            catch { }
            //-----------------
            try
            {
                // Colors are stored as one signed ARGB integer, the form Save writes with ToArgb,
                // and are rebuilt here with Color.FromArgb.
                options.SlideBackColor = Color.FromArgb((int)reader.GetValue("SlideBackColor", typeof(int)));
            }
            catch { }
            //-----------------
            try
            {
                options.SlideAroundColor = Color.FromArgb((int)reader.GetValue("SlideAroundColor", typeof(int)));
            }
            catch { }

            try
            {
                // The key name differs from the property name and must match the key that Save
                // writes.
                options.UseCustomRotate = (bool)reader.GetValue("UseCustomSlideRotate", typeof(bool));
            }
            catch { }

            try
            {
                options.RotateAngle = (float)reader.GetValue("SlideRotateAngle", typeof(float));
            }
            catch { }

            // Returns the options even when every key failed to read, in which case all values are
            // the constructor defaults.
            return options;
        }

        /// <summary>
        /// Выполняет сохранение опций SlideOptions в файл конфигурации приложения
        /// </summary>
        public void Save()
        {
            // Each setting below follows the same pattern: the indexer returns null for an absent
            // key, so setting Value throws and the catch adds the key instead.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            //------------------------
            try
            {
                // The size is split into two keys, BlankSlideWidth and BlankSlideHeight, which
                // Load reads back together.
                config.AppSettings.Settings["BlankSlideWidth"].Value = BlankSlideSize.Width.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("BlankSlideWidth", BlankSlideSize.Width.ToString());
            }
            //----------------
            try
            {
                config.AppSettings.Settings["BlankSlideHeight"].Value = BlankSlideSize.Height.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("BlankSlideHeight", BlankSlideSize.Height.ToString());
            }
            //----------------
            try
            {
                // Booleans are written as "True" or "False" by bool.ToString.
                config.AppSettings.Settings["IsAutoSlideShowPlay"].Value = IsAutoSlideShowPlay.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("IsAutoSlideShowPlay", IsAutoSlideShowPlay.ToString());
            }
            //----------------
            try
            {
                config.AppSettings.Settings["IsMultiDocSlideShow"].Value = IsMultiDocSlideShow.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("IsMultiDocSlideShow", IsMultiDocSlideShow.ToString());
            }
            //----------------
            try
            {
                config.AppSettings.Settings["LoopSlideShow"].Value = LoopSlideShow.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("LoopSlideShow", LoopSlideShow.ToString());
            }
            try
            {
                config.AppSettings.Settings["RandomSlideShow"].Value = RandomSlideShow.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("RandomSlideShow", RandomSlideShow.ToString());
            }
            //----------------
            try
            {
                config.AppSettings.Settings["IsSlideShowEdit"].Value = IsSlideShowEdit.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("IsSlideShowEdit", IsSlideShowEdit.ToString());
            }
            //----------------
            try
            {
                config.AppSettings.Settings["SlideShowInterval"].Value = SlideShowInterval.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("SlideShowInterval", SlideShowInterval.ToString());
            }
            //-----------------
            try
            {
                // ToArgb packs alpha, red, green and blue into one int, so opaque black is stored
                // as -16777216.
                config.AppSettings.Settings["SlideBackColor"].Value = SlideBackColor.ToArgb().ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("SlideBackColor", SlideBackColor.ToArgb().ToString());
            }
            //-----------------
            try
            {
                config.AppSettings.Settings["SlideAroundColor"].Value = (SlideAroundColor.ToArgb()).ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("SlideAroundColor", (SlideAroundColor.ToArgb()).ToString());
            }

            try
            {
                config.AppSettings.Settings["UseCustomSlideRotate"].Value = UseCustomRotate.ToString();
            }
            catch
            {
                config.AppSettings.Settings.Add("UseCustomSlideRotate", UseCustomRotate.ToString());
            }

            try
            {
                // Invariant culture keeps a dot as the decimal separator, so 90.5 is written as
                // "90.5" whatever the user's locale.
                config.AppSettings.Settings["SlideRotateAngle"].Value = RotateAngle.ToString(CultureInfo.InvariantCulture);
            }
            catch
            {
                config.AppSettings.Settings.Add("SlideRotateAngle", RotateAngle.ToString(CultureInfo.InvariantCulture));
            }
            // Full mode writes all configuration properties, not only changed ones, to the
            // executable's configuration file.
            config.Save(ConfigurationSaveMode.Full);
        }
    }
}
