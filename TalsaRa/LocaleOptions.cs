/*
 * Holds the chosen interface language, maps it to a .lng file in the locale folder, and stores it
 * as the Locale appSettings entry of the executable's config. Load reads that entry and falls back
 * to English, and Save writes it back. GetLocaleString looks a key up in the current language's
 * file. When any step of that lookup fails, it returns the key itself, so the English text serves
 * both as the key and as the default caption.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;

using ConfigOrg;

namespace TalsaRa
{
	public sealed class LocaleOptions : IOptions
	{
		#region Fields

		private string localeName;

		#endregion
		#region Events

		public event EventHandler LocaleChanged;

		#endregion
		#region Properties

		public string LocalePath
		{
			get
			{
				// For example, a LocaleName of German gives German.lng inside the locale folder.
				return Path.Combine(ProgramInfo.LocalePath, LocaleName + ".lng");
			}
		}
		public string LocaleName
		{
			get
			{
				return this.localeName;
			}
			set
			{
				localeName = value;

				if (LocaleChanged != null) LocaleChanged(this, EventArgs.Empty);
			}
		}
		public IniDoc Locale
		{
			get
			{
				return new IniDoc(LocalePath);
			}
		}

		#endregion
		#region Methods

		public string[] GetLocaleNames()
		{
			var items = new List<string>();

			// English is always listed first. When the locale folder is missing or can't be read,
			// the exception is swallowed and only English is returned.
			items.Add("English");

			var dir = new DirectoryInfo(ProgramInfo.LocalePath);

			try
			{
				var files = dir.GetFiles("*.lng", SearchOption.TopDirectoryOnly);

				foreach (var file in files)
					items.Add(Path.GetFileNameWithoutExtension(file.FullName));
			}
			catch { }

			return items.ToArray();
		}

		public LocaleOptions()
		{
			this.LocaleName = "English";
		}
		public LocaleOptions(LocaleOptions options)
		{
			this.LocaleName = options.LocaleName;
		}

		public LocaleOptions Clone()
		{
			return new LocaleOptions(this);
		}

		IOptions IOptions.Clone()
		{
			return new LocaleOptions(this);
		}
		public static LocaleOptions Load()
		{
			LocaleOptions options = new LocaleOptions();
			var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			var reader = new AppSettingsReader();

			try
			{
				options.LocaleName = (string)reader.GetValue("Locale", typeof(string));
			}
			catch { }

			return options;
		}
		public void Save()
		{
			Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

			try
			{
				// When there is no Locale entry, the indexer yields null and the assignment
				// throws, so the catch adds the entry instead.
				config.AppSettings.Settings["Locale"].Value = LocaleName;
			}
			catch
			{
				config.AppSettings.Settings.Add("Locale", LocaleName);
			}

			config.Save(ConfigurationSaveMode.Full);
		}

		public static string GetLocaleString(string sectionName, string key)
		{
			try
			{
				return Controller.GetController().Options.LocaleOptions.Locale[sectionName][key];
			}
			catch { return key; }
		}

		#endregion
	}
}
