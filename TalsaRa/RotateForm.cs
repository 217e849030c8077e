/*
 * Builds, entirely in code, a fixed-size dialog for choosing a rotation: a direction (right or
 * left), an angle of 90, 180, 270 or a custom value from a 0–360 numeric box, and a "use custom
 * angle" checkbox. The constructor's angle preselects the controls, with its sign choosing the
 * direction and its magnitude the angle button. OK and Cancel close the dialog through their
 * DialogResult values. The caller then reads RotateAngle, which is positive for right and negative
 * for left, and UseCustomAngle. All captions come from LocaleOptions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace TalsaRa
{
    /// <summary>
    /// Форма для выбора угла поворота объектов
    /// </summary>
    internal class RotateForm : Form
    {
        #region Интерфейс
        /// <summary>
        /// Панель для выбора направления
        /// </summary>
        private GroupBox dirGroupBox;

        /// <summary>
        /// Панель для выбора угла
        /// </summary>
        private GroupBox angleGroupBox;

        /// <summary>
        /// Кнопки для выбора направления
        /// </summary>
        private RadioButton[] dirButtons;

        /// <summary>
        /// Кнопки для выбора угла
        /// </summary>
        private RadioButton[] angleButtons;

        /// <summary>
        /// Degrees for the Custom choice, limited to 0–360; RotateAngle reads it only when the
        /// Custom button is checked.
        /// </summary>
        private NumericUpDown angleNumDown;

        private Button okButton;

        private Button canselButton;

        /// <summary>
        /// Its state is exposed only through UseCustomAngle; the form does not use it when
        /// computing RotateAngle.
        /// </summary>
        private CheckBox useCustomCheckBox;
        #endregion

        /// <summary>
        /// angle gives the initial direction and magnitude, and useCustom gives the initial
        /// checkbox state.
        /// </summary>
        public RotateForm(float angle, bool useCustom)
        {
            Init(angle, useCustom);
        }

        /// <summary>
        /// Инициализация формы
        /// </summary>
        private void Init(float angle, bool useCustom)
        {
            Text = LocaleOptions.GetLocaleString("WORDS", "Rotation");
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ShowIcon = false;
            // Sized to hold both group boxes side by side (x 12–112 and 137–267) with the button
            // row at y 150.
            ClientSize = new Size(280, 180);
            BackColor = SystemColors.Control;
            MaximizeBox = MinimizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedSingle;

            InitControls(angle, useCustom);
        }

        /// <summary>
        /// Инициализация элементов управления формы
        /// </summary>
        private void InitControls(float angle, bool useCustom)
        {

            #region Панель для выбора направления вращения
            // Top offset inside a group box, shared by the direction and the angle button stacks.
            int dirGroupY = 20;
            dirButtons = new RadioButton[2];
            for (int i = 0; i < dirButtons.Length; i++)
            {
                dirButtons[i] = new RadioButton();
                switch (i)
                {
                    case 0:
                        dirButtons[i].Text = LocaleOptions.GetLocaleString("WORDS", "Right");
                        break;
                    case 1:
                        dirButtons[i].Text = LocaleOptions.GetLocaleString("WORDS", "Left");
                        break;
                }
                dirButtons[i].Size = new Size(70, dirButtons[i].Height);
                // Buttons stack vertically: button i sits at y = 20 + i × its height.
                dirButtons[i].Location = new Point(10, i * dirButtons[i].Height + dirGroupY);
            }
            // Zero or a positive angle selects Right (index 0), and a negative one selects Left.
            // RotateAngle turns Left back into a negative sign.
            if (angle >= 0)
            {
                dirButtons[0].Checked = true;
            }
            else
            {
                dirButtons[1].Checked = true;
            }
            #endregion

            #region Панель для выбора угла вращения
            // The button order matters, because RotateAngle maps the checked index to 90, 180, 270
            // or the custom value, with index 3 as Custom.
            angleButtons = new RadioButton[4];
            for (int i = 0; i < angleButtons.Length; i++)
            {
                angleButtons[i] = new RadioButton();
                switch (i)
                {
                    case 0:
                        angleButtons[i].Text = "90";
                        break;
                    case 1:
                        angleButtons[i].Text = "180";
                        break;
                    case 2:
                        angleButtons[i].Text = "270";
                        break;
                    case 3:
                        angleButtons[i].Text = LocaleOptions.GetLocaleString("WORDS", "Custom");
                        break;
                }
                angleButtons[i].Size = new Size(65, angleButtons[i].Height);
                angleButtons[i].Location = new Point(10, i * angleButtons[i].Height + dirGroupY);
            }
            // Only an exact magnitude of 90, 180 or 270 selects a preset; -180 checks the 180
            // button, while 45 or 0 falls to Custom.
            if (Math.Abs(angle) == 90)
            {
                angleButtons[0].Checked = true;
            }
            else if (Math.Abs(angle) == 180)
            {
                angleButtons[1].Checked = true;
            }
            else if (Math.Abs(angle) == 270)
            {
                angleButtons[2].Checked = true;
            }
            else
            {
                angleButtons[3].Checked = true;
            }
            angleNumDown = new NumericUpDown();
            angleNumDown.Minimum = 0;
            angleNumDown.Maximum = 360;
            // Always filled with the truncated magnitude, even when a preset is checked: -45.7
            // gives 45. NumericUpDown rejects values outside Minimum and Maximum, so the magnitude
            // must not exceed 360.
            angleNumDown.Value = (int)Math.Abs(angle);
            angleNumDown.Size = new Size(40, angleNumDown.Height);
            // Placed 10 to the right of the Custom button, on the same row.
            angleNumDown.Location = new Point(angleButtons[3].Location.X + angleButtons[3].Width + 10,
                angleButtons[3].Location.Y);
            #endregion

            dirGroupBox = new GroupBox();
            dirGroupBox.Text = LocaleOptions.GetLocaleString("WORDS", "Direction");
            dirGroupBox.Location = new Point(12, 12);
            dirGroupBox.Size = new Size(100, 80);
            // Radio buttons in one container are mutually exclusive, so separate group boxes let
            // one direction and one angle be checked at the same time.
            dirGroupBox.Controls.AddRange(dirButtons);

            angleGroupBox = new GroupBox();
            angleGroupBox.Location = new Point(137, 12);
            angleGroupBox.Size = new Size(130, 120);
            angleGroupBox.Text = LocaleOptions.GetLocaleString("WORDS", "Angle");
            angleGroupBox.Controls.AddRange(angleButtons);
            angleGroupBox.Controls.AddRange(new Control[] { angleNumDown });

            useCustomCheckBox = new CheckBox();
            useCustomCheckBox.Text = LocaleOptions.GetLocaleString("WORDS", "Use custom angle");
            useCustomCheckBox.Checked = useCustom;
            // Placed under the direction group, at y = 12 + 80 + 10 = 102.
            useCustomCheckBox.Location = new Point(dirGroupBox.Location.X,
                dirGroupBox.Location.Y + dirGroupBox.Size.Height + 10);
            useCustomCheckBox.Size = new Size(130, useCustomCheckBox.Height);

            okButton = new Button();
            okButton.Text = LocaleOptions.GetLocaleString("WORDS", "OK");
            okButton.Location = new Point(dirGroupBox.Location.X, 150);
            // Setting DialogResult makes a click close the modal dialog with that result, without
            // a click handler.
            okButton.DialogResult = DialogResult.OK;

            canselButton = new Button();
            canselButton.Text = LocaleOptions.GetLocaleString("WORDS", "Cansel");
            canselButton.DialogResult = DialogResult.Cancel;
            // Its right edge lines up with the right edge of the angle group (137 + 130).
            canselButton.Location = new Point(angleGroupBox.Location.X +
                angleGroupBox.Width - canselButton.Width, 150);

            // Enter triggers OK and Escape triggers Cancel.
            AcceptButton = okButton;
            CancelButton = canselButton;

            Controls.AddRange(new Control[] { dirGroupBox, angleGroupBox, 
                useCustomCheckBox, okButton, canselButton });
        }


        /// <summary>
        /// Возвращает введенный угол вращения
        /// </summary>
        public float RotateAngle
        {
            get
            {
                // The sign factor is -1 when Left is checked and 1 otherwise.
                int coeff = 1;
                if (dirButtons[1].Checked)
                {
                    coeff = -1;
                }
                // The first checked angle button decides the value; if none is checked, the getter
                // falls back to 90 times the sign.
                for (int i = 0; i < angleButtons.Length; i++)
                {
                    if (angleButtons[i].Checked)
                    {
                        switch (i)
                        {
                            case 0://90
                                return coeff * 90;
                            case 1://180
                                return coeff * 180;
                            case 2://270
                                return coeff * 270;
                            case 3://Произвольный угол
                                // The decimal from the numeric box is cast to float; Left with a
                                // custom 30 gives -30.
                                return coeff * (float)angleNumDown.Value;

                        }
                    }
                }

                //Возвращаем по умолчанию
                return coeff * 90;
            }
        }
       
        

        /// <summary>
        /// Возвращает значение, указывающее, надо ли
        /// использовать произвольный угол
        /// </summary> 
        public bool UseCustomAngle
        {
            get
            {
                // Reads the checkbox directly, independent of which angle button is selected.
                return useCustomCheckBox.Checked;
            }
        }
    }
}
