/*
 * Keeps a set of distinct strings and stores it as one semicolon-joined value under the "History"
 * app setting of the executable's config. Load splits the stored value and adds each part through
 * Add, and Save joins the current entries and writes them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;

namespace TalsaRa
{
    public class History : HashSet<string>
    {
        public History()
        {
            ;
        }

        public event EventHandler Changed;

        public void Load()
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            AppSettingsReader conf = new AppSettingsReader();
            try
            {
                string itemsstr = (string)conf.GetValue("History", typeof(string));
                if (!string.IsNullOrEmpty(itemsstr))
                {
                    // Any of these separators splits entries, so "a;b,c" gives three items, and
                    // empty pieces are dropped.
                    string[] items = itemsstr.Split(new char[] { '\r', '\n', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string item in items)
                    {
                        Add(item);
                    }
                }
            }
            catch
            {
                ;
            }
        }
        /// <summary>
        /// This hides HashSet.Add, so Changed fires only when called through History, and it fires
        /// even if the item was already present.
        /// </summary>
        new public void Add(string item)
        {
            base.Add(item);
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
        public void Save()
        {
            string value = string.Empty;
            for (int i = 0; i < Count; i++)
            {
                // This gives enumeration order, e.g. {"a","b"} becomes "a;b".
                value += this.ElementAt(i) + (i < Count - 1 ? ";" : "");
            }

            Configuration conf = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            try
            {
                conf.AppSettings.Settings["History"].Value = value;
            }
            catch
            {
                conf.AppSettings.Settings.Add("History", value);
            }
            conf.Save(ConfigurationSaveMode.Full);
        }
    }
}
