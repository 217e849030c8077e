/*
 * Shows a fixed-size dialog with one checkbox row per report file, all checked at first, and the
 * full path of the highlighted row below the list. After the dialog closes with OK, the caller
 * reads SelectedFiles to get the checked files as an array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TalsaRa
{
    /// <summary>
    /// Lists the files of an error report and lets the user choose which of them to send.
    /// </summary>
    internal sealed class FileSendForm : Form
    {
        #region Fields

        CheckedListBox filesListBox;
        Label pathLabel;
        Button okButton;
        Button cancelButton;

        /// <summary>
        /// Kept in the same order as the list rows, so a row index is also an index into this
        /// array.
        /// </summary>
        readonly FileReport[] files;

        #endregion

        public FileSendForm(FileReport[] files)
        {
            this.files = files;

            Text = LocaleOptions.GetLocaleString("WORDS", "Error report files");
            ShowInTaskbar = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 240);
            MaximizeBox = MinimizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;

            filesListBox = new CheckedListBox();
            filesListBox.Location = new Point(12, 12);
            filesListBox.Size = new Size(376, 150);
            filesListBox.CheckOnClick = true;
            // Every file is chosen at first.
            foreach (FileReport file in files)
                filesListBox.Items.Add(file.Description + " (" + file.Type + ")", true);
            // Runs only after construction, when pathLabel already exists; an index of -1 (no row
            // highlighted) clears the path.
            filesListBox.SelectedIndexChanged += (sender, e) =>
                pathLabel.Text = filesListBox.SelectedIndex < 0 ? "" : files[filesListBox.SelectedIndex].Path;

            pathLabel = new Label();
            pathLabel.Location = new Point(12, 170);
            pathLabel.Size = new Size(376, 30);
            pathLabel.AutoEllipsis = true;

            okButton = new Button();
            okButton.Text = LocaleOptions.GetLocaleString("WORDS", "OK");
            // Setting DialogResult makes the button close the dialog with that result, so no click
            // handler is needed.
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(232, 208);

            cancelButton = new Button();
            cancelButton.Text = LocaleOptions.GetLocaleString("WORDS", "Cancel");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(313, 208);

            AcceptButton = okButton;
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { filesListBox, pathLabel, okButton, cancelButton });
        }

        /// <summary>
        /// The files the user chose to send.
        /// </summary>
        public FileReport[] SelectedFiles
        {
            get
            {
                List<FileReport> selected = new List<FileReport>();

                // CheckedIndices are row indices in ascending order, so unchecking the second of
                // three files yields the first and third entries of files.
                foreach (int index in filesListBox.CheckedIndices)
                    selected.Add(files[index]);

                return selected.ToArray();
            }
        }
    }
}
