/*
 * Shows a resizable window of hardware, operating-system and runtime facts as property and value
 * rows. The constructor sets the window up, builds the list view, OK button and copy menu, then
 * fills the rows from WMI queries and Environment values. Each WMI query is guarded on its own, so
 * a failing one only leaves out its rows. The copy menu puts the selected rows on the clipboard as
 * text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Management;
using ToolkitLib;

namespace TalsaRa
{
    /// <summary>
    /// Информация о системе
    /// </summary>
    internal sealed class SystemInfoForm : Form
    {
        /// <summary>
        /// Список информации о системе
        /// </summary>
        private ListView listView;
        /// <summary>
        /// Заголовок списка со свойствами
        /// </summary>
        private ColumnHeader nameHeader;
        /// <summary>
        /// Заголовок списка со значениями
        /// </summary>
        private ColumnHeader valueHeader;
        /// <summary>
        /// Кнопка, закрывающая окно информации о системе
        /// </summary>
        private Button okButton;
        /// <summary>
        /// Контекстное меню формы
        /// </summary>
        private ContextMenuStrip contextMenuStrip;
        /// <summary>
        /// Пункт меню формы
        /// </summary>
        private ToolStripMenuItem copyMenuItem;

        /// <summary>
        /// Конструктор класса SystemInfoForm
        /// </summary>
        public SystemInfoForm()
        {
            Init();
        }

        /// <summary>
        /// Инициализация формы
        /// </summary>
        private void Init()
        {
            Text = LocaleOptions.GetLocaleString("WORDS", "System information");
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ShowIcon = false;
            // The size is set before InitControls because the column widths are taken from Width:
            // 600 gives a name column of 150 and a value column of 450.
            Size = new Size(600, 400);
            MaximizeBox = true;
            MinimizeBox = false;
            InitControls();
            InitProperties();
        }

        /// <summary>
        /// Инициализация контрола
        /// </summary>
        private void InitControls()
        {
            listView = new ListView();
            listView.MultiSelect = true;
            listView.Font = new Font("Times New Roman", 12, FontStyle.Regular);
            listView.Dock = DockStyle.Fill;
            listView.FullRowSelect = true;
            listView.View = View.Details;
            listView.ShowItemToolTips = true;
            listView.GridLines = true;

            nameHeader = new ColumnHeader();
            nameHeader.Text = LocaleOptions.GetLocaleString("WORDS", "Property");
            nameHeader.Width = Width / 4;
            valueHeader = new ColumnHeader();
            valueHeader.Text = LocaleOptions.GetLocaleString("WORDS", "Value");
            valueHeader.Width = 3 * Width / 4;
            listView.Columns.AddRange(new ColumnHeader[] { nameHeader, valueHeader });

            okButton = new Button();
            okButton.Text = LocaleOptions.GetLocaleString("WORDS", "OK");
            okButton.Dock = DockStyle.Bottom;
            // The same button is both accept and cancel button, so Enter and Escape both click it.
            this.CancelButton = this.AcceptButton = okButton;

            Controls.AddRange(new Control[] { listView, okButton });

            contextMenuStrip = new ContextMenuStrip();
            copyMenuItem = new ToolStripMenuItem();
            copyMenuItem.Text = LocaleOptions.GetLocaleString("WORDS", "Copy");
            copyMenuItem.ShortcutKeys = Keys.C | Keys.Control;
            copyMenuItem.ShowShortcutKeys = true;
            copyMenuItem.Click += (sender, e) => {
                string text = "";
                // Selected rows are joined as "name: value" with line breaks only between them.
                // Selecting Processor Number and Screen Number gives two lines with no trailing
                // newline.
                for (int i = 0; i < listView.SelectedItems.Count; ++i)
                    text += listView.SelectedItems[i].SubItems[0].Text + ": " + listView.SelectedItems[i].SubItems[1].Text + 
                        (i < listView.SelectedItems.Count - 1 ? System.Environment.NewLine : "");
                // Clipboard.SetText rejects an empty string, so nothing is copied when no row is
                // selected.
                if (text.Length > 0)
                    Clipboard.SetText(text);
            };
            contextMenuStrip.Items.AddRange(new ToolStripItem[] { copyMenuItem });
            listView.ContextMenuStrip = contextMenuStrip;
        }

        /// <summary>
        /// Инициализация списка со свойствами
        /// </summary>
        private void InitProperties()
        {
            try
            {
                // Each WMI instance adds its own rows. A null value or failed query ends only this
                // group, and rows already added stay.
                ManagementObjectSearcher mo = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");
                foreach (ManagementObject o in mo.Get())
                {
                    listView.Items.Add("Computer Manufacturer").SubItems.Add(o["manufacturer"].ToString());
                    listView.Items.Add("Computer Model").SubItems.Add(o["model"].ToString());
                    listView.Items.Add("Computer System Type").SubItems.Add(o["systemtype"].ToString());
                    // totalphysicalmemory is a byte count, parsed to long and formatted by
                    // MemorySizeToString.
                    listView.Items.Add("Total Physical Memory").SubItems.Add(ToolkitLib.Toolkit.MemorySizeToString(long.Parse(o["totalphysicalmemory"].ToString())));
                }
            }
            catch { }

            try
            {
                SelectQuery selectQuery = new SelectQuery("Win32_bios");
                ManagementObjectSearcher bmo = new ManagementObjectSearcher(selectQuery);
                foreach (ManagementObject o in bmo.Get())
                {
                    listView.Items.Add("BIOS Version").SubItems.Add(o["version"].ToString());
                }
            }
            catch { }

            // OS Version comes from Environment and is added even when the WMI queries fail.
            listView.Items.Add("OS Version").SubItems.Add(System.Environment.OSVersion.VersionString);
            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                foreach (ManagementObject o in mos.Get())
                {
                    listView.Items.Add("System Name").SubItems.Add(o["name"].ToString());
                    listView.Items.Add("System Version").SubItems.Add(o["version"].ToString());
                    listView.Items.Add("System Manufacturer").SubItems.Add(o["manufacturer"].ToString());
                    listView.Items.Add("System Directory").SubItems.Add(o["windowsdirectory"].ToString() + "; " +
                                                                        System.Environment.SystemDirectory);
                    listView.Items.Add("Computer Name").SubItems.Add(o["csname"].ToString());
                    // User Name and System Worktime sit inside the operating-system loop, so they
                    // appear only if that query returns an instance. The worktime shows
                    // Environment.TickCount, the milliseconds since system start, both formatted
                    // and raw.
                    listView.Items.Add("User Name").SubItems.Add(SystemInformation.UserName);
                    listView.Items.Add("System Worktime").SubItems.Add(ToolkitLib.Toolkit.TimeToString(Environment.TickCount) + " (" + Environment.TickCount + " ms)");
                }
            }
            catch { }

            try
            {
                SelectQuery selectQuery = new SelectQuery("Win32_processor");
                ManagementObjectSearcher pmo = new ManagementObjectSearcher(selectQuery);
                // One Processor row is added per processor instance WMI returns, while Processor
                // Number below counts logical processors from Environment.
                foreach (ManagementObject o in pmo.Get())
                {
                    listView.Items.Add("Processor").SubItems.Add(o["caption"].ToString());
                }
            }
            catch { }
            listView.Items.Add("Processor Number").SubItems.Add(Environment.ProcessorCount.ToString());
            listView.Items.Add("Screen Number").SubItems.Add(Screen.AllScreens.Length.ToString());

            listView.Items.Add("CLR Version").SubItems.Add(System.Environment.Version.ToString());
            // WorkingSet is the physical memory mapped to this process, in bytes, formatted like
            // the total memory above.
            listView.Items.Add("Physical Program Memory").SubItems.Add(ToolkitLib.Toolkit.MemorySizeToString(System.Environment.WorkingSet));
        }
    }
}
