/*
 * Builds a fixed-size dialog with five tabs of labelled controls, each seeded from the matching
 * part of the Options object passed in. Every control keeps its untranslated caption in Tag, which
 * AddPage turns into a localized label and a row position. Colours live on the buttons themselves
 * and the font lives in a field. Nothing reaches the Options object until ApplyOptions copies
 * every control's value back into that same instance.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TalsaRa
{
    /// <summary>
    /// Edits the general, interface, slide, language and drawing options. The controls start from the
    /// given options; ApplyOptions writes them back (the caller saves them).
    /// </summary>
    internal sealed class OptionsForm : Form
    {
        #region Fields

        /// <summary>
        /// This is the same instance the caller passed in; ApplyOptions changes it in place rather
        /// than producing a copy.
        /// </summary>
        readonly Options options;

        TabControl tabControl;
        Button okButton;
        Button cancelButton;

        CheckBox makeLogCheckBox, makeHistoryCheckBox, autoReportSendCheckBox, openSelectOrderCheckBox;

        Button thumbPanelColorButton;

        NumericUpDown slideWidthUpDown, slideHeightUpDown, slideIntervalUpDown;
        CheckBox autoPlayCheckBox, multiDocCheckBox, loopCheckBox, randomCheckBox, slideEditCheckBox;
        Button slideBackColorButton, slideAroundColorButton;

        ComboBox localeComboBox;

        Button drawColorButton, fontButton;
        NumericUpDown widthUpDown;
        DashStyleComboBox dashStyleCombo;
        CheckBox fillCheckBox;
        /// <summary>
        /// Holds the chosen font because no control keeps it. It starts as the drawing options'
        /// font and is replaced each time the font dialog is confirmed.
        /// </summary>
        Font font;

        #endregion

        #region Init

        public OptionsForm(Options options)
        {
            this.options = options;

            Text = LocaleOptions.GetLocaleString("WORDS", "Options");
            ShowInTaskbar = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 380);
            MaximizeBox = MinimizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;

            tabControl = new TabControl();
            tabControl.Location = new Point(8, 8);
            tabControl.Size = new Size(364, 330);

            // AddPage appends each tab, so this call order fixes the tab order: General,
            // Interface, Slide show, Language, Drawing.
            InitGeneral();
            InitGUI();
            InitSlide();
            InitLocale();
            InitDraw();

            okButton = new Button();
            okButton.Text = LocaleOptions.GetLocaleString("WORDS", "OK");
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(216, 348);

            cancelButton = new Button();
            cancelButton.Text = LocaleOptions.GetLocaleString("WORDS", "Cancel");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(297, 348);

            AcceptButton = okButton;
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { tabControl, okButton, cancelButton });
        }

        /// <summary>
        /// Lays controls out top to bottom, 28 pixels per row, with labels at x 8 and controls at x
        /// 196. Example: the fourth control (i = 3) gets its label at y 96 and sits at y 94. Widths
        /// above 150 are cut to 150, so every control ends by x 346, inside the 364-wide tab
        /// control.
        /// </summary>
        TabPage AddPage(string text, params Control[] controls)
        {
            TabPage page = new TabPage(LocaleOptions.GetLocaleString("WORDS", text));

            // One control a row, each with its caption on the left.
            for (int i = 0; i < controls.Length; i++)
            {
                Label label = new Label();
                // Tag is cast to string, so every control passed in must carry a string Tag, which
                // also serves as the lookup key in the WORDS section.
                label.Text = LocaleOptions.GetLocaleString("WORDS", (string)controls[i].Tag);
                label.Location = new Point(8, 12 + i * 28);
                label.Size = new Size(180, 20);

                controls[i].Location = new Point(196, 10 + i * 28);
                if (controls[i].Width > 150)
                    controls[i].Width = 150;

                page.Controls.Add(label);
                page.Controls.Add(controls[i]);
            }

            tabControl.TabPages.Add(page);
            return page;
        }

        /// <summary>
        /// The caption goes in Tag for AddPage to translate; the box itself is only 20 pixels wide
        /// and has no text of its own.
        /// </summary>
        static CheckBox NewCheckBox(string text, bool value)
        {
            return new CheckBox { Tag = text, Checked = value, Size = new Size(20, 20) };
        }

        static NumericUpDown NewUpDown(string text, int min, int max, int value)
        {
            // The stored value is clamped into [min, max] first, because NumericUpDown rejects a
            // Value outside its range. Example: a stored interval of 50 shows as 100, and
            // ApplyOptions then saves 100.
            return new NumericUpDown { Tag = text, Minimum = min, Maximum = max, Value = Math.Max(min, Math.Min(max, value)), Size = new Size(80, 20) };
        }

        Button NewColorButton(string text, Color value)
        {
            // The button's BackColor is the chosen colour, and ApplyOptions reads it back from
            // there.
            Button button = new Button { Tag = text, BackColor = value, Size = new Size(80, 22) };

            button.Click += (sender, e) =>
            {
                using (ColorDialog dialog = new ColorDialog())
                {
                    // The dialog opens on the current colour, and the button changes only when the
                    // user confirms with OK.
                    dialog.Color = button.BackColor;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        button.BackColor = dialog.Color;
                }
            };
            return button;
        }

        void InitGeneral()
        {
            GeneralOptions o = options.GeneralOptions;

            AddPage("General",
                makeLogCheckBox = NewCheckBox("Make log", o.MakeLog),
                makeHistoryCheckBox = NewCheckBox("Make history", o.MakeHistory),
                autoReportSendCheckBox = NewCheckBox("Send error reports automatically", o.AutoReportSend),
                openSelectOrderCheckBox = NewCheckBox("Ask the order of opened files", o.OpenSelectOrder));
        }

        void InitGUI()
        {
            AddPage("Interface",
                thumbPanelColorButton = NewColorButton("Slide panel color", options.GUIOptions.ThumbPanelBackColor));
        }

        void InitSlide()
        {
            SlideOptions o = options.SlideOptions;

            AddPage("Slide show",
                slideWidthUpDown = NewUpDown("Blank slide width", 1, 10000, o.BlankSlideSize.Width),
                slideHeightUpDown = NewUpDown("Blank slide height", 1, 10000, o.BlankSlideSize.Height),
                slideIntervalUpDown = NewUpDown("Slide show interval, ms", 100, 3600000, o.SlideShowInterval),
                autoPlayCheckBox = NewCheckBox("Play slide show automatically", o.IsAutoSlideShowPlay),
                multiDocCheckBox = NewCheckBox("Show all documents", o.IsMultiDocSlideShow),
                loopCheckBox = NewCheckBox("Loop slide show", o.LoopSlideShow),
                randomCheckBox = NewCheckBox("Documents in random order", o.RandomSlideShow),
                slideEditCheckBox = NewCheckBox("Edit in slide show", o.IsSlideShowEdit),
                slideBackColorButton = NewColorButton("Slide color", o.SlideBackColor),
                slideAroundColorButton = NewColorButton("Slide show background", o.SlideAroundColor));
        }

        void InitLocale()
        {
            localeComboBox = new ComboBox { Tag = "Language", DropDownStyle = ComboBoxStyle.DropDownList };
            // Lists the names LocaleOptions reports; because the box is a DropDownList, only those
            // names can be chosen.
            localeComboBox.Items.AddRange(options.LocaleOptions.GetLocaleNames());
            // If the stored name is not among the listed names, no entry is selected, and
            // ApplyOptions then leaves the language as it was.
            localeComboBox.SelectedItem = options.LocaleOptions.LocaleName;

            AddPage("Language", localeComboBox);
        }

        void InitDraw()
        {
            DrawOptions o = options.DrawOptions;
            font = o.Font;

            // The caption shows the font's name and size; for example, a 9-point font shows its
            // name followed by ", 9 pt".
            fontButton = new Button { Tag = "Font", Size = new Size(150, 22), Text = font.Name + ", " + font.Size + " pt" };
            fontButton.Click += (sender, e) =>
            {
                using (FontDialog dialog = new FontDialog())
                {
                    dialog.Font = font;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // The dialog's font replaces the field, and the caption is rebuilt the
                        // same way as at creation.
                        font = dialog.Font;
                        fontButton.Text = font.Name + ", " + font.Size + " pt";
                    }
                }
            };

            dashStyleCombo = new DashStyleComboBox { Tag = "Dash style" };
            // Seeded with the stored DashStyle value; ApplyOptions casts SelectedItem back to
            // DashStyle.
            dashStyleCombo.SelectedItem = o.DashStyle;

            AddPage("Drawing",
                drawColorButton = NewColorButton("Color", o.Color),
                widthUpDown = NewUpDown("Width", 1, 30, o.Width),
                dashStyleCombo,
                fontButton,
                fillCheckBox = NewCheckBox("Fill", o.IsFillFigure));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the edited values into the options.
        /// </summary>
        public void ApplyOptions()
        {
            // Copies each control into the options whether or not the user touched it; only the
            // language is written on a change alone.
            options.GeneralOptions.MakeLog = makeLogCheckBox.Checked;
            options.GeneralOptions.MakeHistory = makeHistoryCheckBox.Checked;
            options.GeneralOptions.AutoReportSend = autoReportSendCheckBox.Checked;
            options.GeneralOptions.OpenSelectOrder = openSelectOrderCheckBox.Checked;

            options.GUIOptions.ThumbPanelBackColor = thumbPanelColorButton.BackColor;

            // The up-down values are decimals, and their ranges (1 to 10000, 100 to 3600000) keep
            // them within int.
            options.SlideOptions.BlankSlideSize = new Size((int)slideWidthUpDown.Value, (int)slideHeightUpDown.Value);
            options.SlideOptions.SlideShowInterval = (int)slideIntervalUpDown.Value;
            options.SlideOptions.IsAutoSlideShowPlay = autoPlayCheckBox.Checked;
            options.SlideOptions.IsMultiDocSlideShow = multiDocCheckBox.Checked;
            options.SlideOptions.LoopSlideShow = loopCheckBox.Checked;
            options.SlideOptions.RandomSlideShow = randomCheckBox.Checked;
            options.SlideOptions.IsSlideShowEdit = slideEditCheckBox.Checked;
            options.SlideOptions.SlideBackColor = slideBackColorButton.BackColor;
            options.SlideOptions.SlideAroundColor = slideAroundColorButton.BackColor;

            options.DrawOptions.Color = drawColorButton.BackColor;
            options.DrawOptions.Width = (int)widthUpDown.Value;
            // With no dash style selected, the stored style is kept.
            if (dashStyleCombo.SelectedItem != null)
                options.DrawOptions.DashStyle = (DashStyle)dashStyleCombo.SelectedItem;
            options.DrawOptions.Font = font;
            options.DrawOptions.IsFillFigure = fillCheckBox.Checked;

            // Setting the language raises LocaleChanged, which retranslates the window: only on a change.
            string locale = localeComboBox.SelectedItem as string;
            if (locale != null && locale != options.LocaleOptions.LocaleName)
                options.LocaleOptions.LocaleName = locale;
        }

        #endregion
    }
}
