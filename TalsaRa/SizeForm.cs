/*
 * Builds a fixed-size resize dialog. It shows the original size and lets the user enter a new
 * width and height either in pixels or as a percentage, optionally keeping the original
 * proportion. The constructor stores the original size, creates the controls and wires their
 * handlers through Init, then selects pixels and seeds both spinners with the original size. When
 * the proportion box is ticked, the width and height handlers recompute the other spinner, and the
 * isNotCycle flag stops that programmatic change from bouncing back. Switching units converts the
 * spinner values between pixels and percent. NewWidth and NewHeight always report the result in
 * pixels.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalsaRa
{
    /// <summary>
    /// Shown as a dialog: the OK and cancel buttons close it with their DialogResult, and the
    /// caller then reads NewWidth and NewHeight.
    /// </summary>
    class SizeForm : Form
    {
        #region Private fields

        /// <summary>
        /// Original size. The constructor puts Width and Height straight into spinners limited to
        /// 1..10000, and the conversions divide by them, so both dimensions are expected to lie in
        /// that range.
        /// </summary>
        Size size;

        GroupBox groupBox1;
        GroupBox groupBox2;

        Label curSizeLabel;
        Label hLabel;
        Label wLabel;
        Label newSizeLabel;
        Label label2;
        Label label1;
        Label label6;
        Label label5;
        Label label7;

        NumericUpDown widthNumDown;
        NumericUpDown heightNumDown;
        ComboBox unitComboBox;
        Button okButton;
        Button canselButton;
        /// <summary>
        /// True except while one spinner's handler is setting the other spinner; the other handler
        /// then returns without doing anything.
        /// </summary>
        bool isNotCycle = true;

        CheckBox propCheckBox;

        #endregion

        #region Private methods

        /// <summary>
        /// Builds the whole form. InitControls has to run before InitEvents, because the handlers
        /// are attached to the controls it creates.
        /// </summary>
        void Init()
        {
            Text = LocaleOptions.GetLocaleString("WORDS", "Resize");
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ShowIcon = false;
            ClientSize = new Size(279, 356);
            BackColor = SystemColors.Control;
            MaximizeBox = MinimizeBox = false;

            FormBorderStyle = FormBorderStyle.FixedSingle;

            InitControls();
            InitEvents();

            // Needs the size field, which the constructor sets before calling Init.
            curSizeLabel.Text = size.Width + " x " + size.Height + " " + LocaleOptions.GetLocaleString("WORDS", "pixels");
        }

        void InitControls()
        {
            newSizeLabel = new Label();
            newSizeLabel.AutoSize = true;
            newSizeLabel.Location = new Point(133, 60);
            newSizeLabel.Size = new Size(0, 15);

            curSizeLabel = new Label();
            curSizeLabel.AutoSize = true;
            curSizeLabel.Location = new Point(133, 28);
            curSizeLabel.Size = new Size(0, 15);

            label1 = new Label();
            label1.AutoSize = true;
            label1.Location = new Point(16, 28);
            label1.Size = new Size(101, 15);
            label1.Text = LocaleOptions.GetLocaleString("WORDS", "Current size");

            label2 = new Label();
            label2.AutoSize = true;
            label2.Location = new Point(16, 60);
            label2.Size = new Size(92, 15);
            label2.Text = LocaleOptions.GetLocaleString("WORDS", "New size");

            hLabel = new Label();
            hLabel.AutoSize = true;
            hLabel.Location = new Point(157, 77);
            hLabel.Size = new Size(47, 15);
            hLabel.Text = LocaleOptions.GetLocaleString("WORDS", "pixels");

            wLabel = new Label();
            wLabel.AutoSize = true;
            wLabel.Location = new Point(157, 37);
            wLabel.Size = new Size(47, 15);
            wLabel.Text = LocaleOptions.GetLocaleString("WORDS", "pixels");

            label5 = new Label();
            label5.AutoSize = true;
            label5.Location = new Point(24, 37);
            label5.Size = new Size(44, 15);
            label5.Text = LocaleOptions.GetLocaleString("WORDS", "Width");

            label6 = new Label();
            label6.AutoSize = true;
            label6.Location = new Point(24, 77);
            label6.Size = new Size(51, 15);
            label6.Text = LocaleOptions.GetLocaleString("WORDS", "Height");

            label7 = new Label();
            label7.AutoSize = true;
            label7.Location = new Point(27, 117);
            label7.Size = new Size(53, 15);
            label7.Text = LocaleOptions.GetLocaleString("WORDS", "Unit");

            widthNumDown = new NumericUpDown();
            widthNumDown.Location = new Point(83, 35);
            // This decimal constructor takes lo, mid and hi 32-bit parts plus a flags word, so the
            // values here are simply 10000 and 1. Both spinners accept 1..10000.
            widthNumDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            widthNumDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            widthNumDown.Size = new Size(68, 21);
            // Placeholder value; the constructor overwrites it with the original width.
            widthNumDown.Value = new decimal(new int[] { 1, 0, 0, 0 });

            heightNumDown = new NumericUpDown();
            heightNumDown.Location = new Point(83, 75);
            heightNumDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            heightNumDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            heightNumDown.Size = new Size(68, 21);
            heightNumDown.Value = new decimal(new int[] { 1, 0, 0, 0 });

            unitComboBox = new ComboBox();
            unitComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            unitComboBox.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            unitComboBox.FormattingEnabled = true;
            // Index 0 is pixels and index 1 is percent; every switch on SelectedIndex in this
            // class depends on this order.
            unitComboBox.Items.AddRange(new object[] { LocaleOptions.GetLocaleString("WORDS", "pixel"), LocaleOptions.GetLocaleString("WORDS", "procent") });
            unitComboBox.Location = new Point(83, 114);
            unitComboBox.Size = new Size(137, 21);

            propCheckBox = new CheckBox();
            // Proportional mode is on from the start, so the unit switch converts only the width
            // and lets the width handler derive the height.
            propCheckBox.Checked = true;
            propCheckBox.AutoSize = true;
            propCheckBox.Location = new Point(10, 285);
            propCheckBox.Size = new Size(139, 17);
            propCheckBox.Text = LocaleOptions.GetLocaleString("WORDS", "Save proportion");

            okButton = new Button();
            // Assigning DialogResult makes the button close the modal form with that result;
            // AcceptButton and CancelButton below bind Enter and Esc to the same buttons.
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(10, 321);
            okButton.Size = new Size(75, 23);
            okButton.Text = LocaleOptions.GetLocaleString("WORDS", "OK");

            canselButton = new Button();
            canselButton.DialogResult = DialogResult.Cancel;
            canselButton.Location = new Point(197, 321);
            canselButton.Size = new Size(75, 23);
            canselButton.Text = LocaleOptions.GetLocaleString("WORDS", "Cansel");

            AcceptButton = okButton;
            CancelButton = canselButton;

            groupBox1 = new GroupBox();
            groupBox1.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            groupBox1.Location = new Point(10, 11);
            groupBox1.Size = new Size(262, 98);
            groupBox1.TabStop = false;
            groupBox1.Text = LocaleOptions.GetLocaleString("WORDS", "Information");

            groupBox2 = new GroupBox();
            groupBox2.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            groupBox2.Location = new Point(10, 115);
            groupBox2.Size = new Size(260, 155);
            groupBox2.TabStop = false;
            groupBox2.Text = LocaleOptions.GetLocaleString("WORDS", "Size");

            groupBox1.Controls.AddRange(new Control[] { curSizeLabel, newSizeLabel, label1, label2 });
            groupBox2.Controls.AddRange(new Control[] { hLabel, wLabel, label5, label6, label7, widthNumDown, heightNumDown, unitComboBox });

            Controls.AddRange(new Control[] { groupBox1, groupBox2, propCheckBox, okButton, canselButton });
        }

        void InitEvents()
        {
            // Converts the current spinner values to the newly selected unit. SelectedIndex
            // already holds the new unit when this runs, so the handlers triggered from here use
            // the new unit's ratio.
            unitComboBox.SelectedIndexChanged += (sender, e) =>
            {
                int i = unitComboBox.SelectedIndex;

                switch (i)
                {
                    case 0:
                        // Switching to pixels treats the spinner as a percent. For example, with
                        // an original width of 400 and the spinner at 50, the result is 400 * (50
                        // / 100) = 200. With proportion on, the width handler then sets the height
                        // from the pixel ratio.
                        widthNumDown.Value = InRange(widthNumDown, (int)(size.Width * (widthNumDown.Value / 100)));
                        if (!propCheckBox.Checked)
                        {
                            heightNumDown.Value = InRange(heightNumDown, (int)(size.Height * (heightNumDown.Value / 100)));                            
                        }

                        wLabel.Text = hLabel.Text = LocaleOptions.GetLocaleString("WORDS", "pixels");
                        break;
                    case 1:
                        // Switching to percent uses integer division, so the result is truncated:
                        // 150 px of 400 gives 150 * 100 / 400 = 37. InRange clamps the result into
                        // 1..10000.
                        widthNumDown.Value = InRange(widthNumDown, (int)widthNumDown.Value * 100 / size.Width);
                        if (!propCheckBox.Checked)
                        {
                            heightNumDown.Value = InRange(heightNumDown, (int)heightNumDown.Value * 100 / size.Height);
                        }

                        wLabel.Text = hLabel.Text = LocaleOptions.GetLocaleString("WORDS", "procent");
                        break;
                }

                // Refreshes the pixel preview after the conversion, whichever unit is now shown.
                newSizeLabel.Text = NewWidth + " x " + NewHeight + " " + LocaleOptions.GetLocaleString("WORDS", "pixels");
            };

            widthNumDown.ValueChanged += (sender, e) =>
            {
                // Skipped while the height handler is writing the width, so the two handlers do
                // not keep feeding each other.
                if (isNotCycle)
                {
                    if (propCheckBox.Checked)
                    {
                        int div = 0;
                        int mult = 0;

                        // In pixels the height follows width * H / W: for an original size of
                        // 400x300, a width of 200 gives 200 * 300 / 400 = 150. In percent both
                        // factors are 100, so the height takes the same percentage as the width.
                        switch (unitComboBox.SelectedIndex)
                        {
                            case 0:
                                div = size.Width;
                                mult = size.Height;
                                break;
                            case 1:
                                div = 100;
                                mult = 100;
                                break;
                        }

                        // Cleared before the assignment, so the height handler it triggers does
                        // nothing; it is restored just below.
                        isNotCycle = false;
                        heightNumDown.Value = InRange(heightNumDown, (int)widthNumDown.Value * mult / div);
                    }
                    // Also runs when proportion is off, where the flag was never cleared.
                    isNotCycle = true;
                    newSizeLabel.Text = NewWidth + " x " + NewHeight + " " + LocaleOptions.GetLocaleString("WORDS", "pixels");
                }
            };

            heightNumDown.ValueChanged += (sender, e) =>
            {
                if (isNotCycle)
                {
                    if (propCheckBox.Checked)
                    {
                        int div = 0;
                        int mult = 0;

                        switch (unitComboBox.SelectedIndex)
                        {
                            case 0:
                                div = size.Width;
                                mult = size.Height;
                                break;
                            case 1:
                                div = 100;
                                mult = 100;
                                break;
                        }

                        isNotCycle = false;
                        // The inverse of the width rule, width = height * W / H: for an original
                        // size of 400x300, a height of 150 gives 150 * 400 / 300 = 200.
                        widthNumDown.Value = InRange(widthNumDown, (int)heightNumDown.Value * div / mult);
                    }
                    isNotCycle = true;
                    newSizeLabel.Text = NewWidth + " x " + NewHeight + " " + LocaleOptions.GetLocaleString("WORDS", "pixels");
                }
            }; 
        }

        /// <summary>
        /// Значение, ближайшее к value, которое поле может принять
        /// </summary>
        static decimal InRange(NumericUpDown numDown, decimal value)
        {
            // Assigning a NumericUpDown value outside Minimum..Maximum throws
            // ArgumentOutOfRangeException, so each computed value is clamped first: 0 becomes 1
            // and 12000 becomes 10000.
            return System.Math.Min(System.Math.Max(value, numDown.Minimum), numDown.Maximum);
        }

        #endregion

        #region Public constructors

        /// <summary>
        /// Создать екземпляр клсса
        /// </summary>
        /// <param name="size"> новый размер.</param>
        public SizeForm(Size size)
        {
            // Must be stored before Init, which already shows the current size in a label.
            this.size = size;

            Init();

            // Selecting pixels fires the unit handler while both spinners still hold 1 (400 * (1 /
            // 100) = 4 for a width of 400). The next two lines then overwrite both values with the
            // real size.
            unitComboBox.SelectedIndex = 0;
            // Assigning the real width fires the proportional handler in pixel mode, giving W * H
            // / W = H for the height. The next line therefore usually finds the height already
            // correct.
            widthNumDown.Value = size.Width;
            heightNumDown.Value = size.Height;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Новая ширина
        /// </summary>
        public int NewWidth
        {
            get
            {
                // Falls to the default case and returns 0 while no unit is selected (index -1).
                switch (unitComboBox.SelectedIndex)
                {
                    case 0:
                        return (int)widthNumDown.Value;
                    case 1:
                        // A percent is applied to the original width and the result truncated: 33
                        // % of 400 gives (int)(400 * 0.33) = 132.
                        return (int)(size.Width * (widthNumDown.Value / 100));
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Новая высота
        /// </summary>
        public int NewHeight
        {
            get
            {
                switch (unitComboBox.SelectedIndex)
                {
                    case 0:
                        return (int)heightNumDown.Value;
                    case 1:
                        // Same percent rule as NewWidth, applied to the original height.
                        return (int)(size.Height * (heightNumDown.Value / 100));
                    default:
                        return 0;
                }
            }
        }

        #endregion
    }
}
