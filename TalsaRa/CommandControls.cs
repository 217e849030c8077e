/*
 * Binds a WinForms Control or ToolStripItem to a Command: each SetCommand copies the command's
 * text, image, visibility, enabled state and name onto the element, then subscribes to the
 * command's change events so later changes flow from command to element, never back. Finally the
 * element's Click is wired to command.Click and the element is added to command.Tags. Calling
 * SetCommand twice for the same pair attaches every handler twice and adds a second Tags entry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalsaRa
{
    public static class CommandControls
    {
        /// <summary>
        /// Устанавливает свое событие обработчика на событие Click и так же задает общие параметры для элемента  
        /// </summary>
        /// <param name="control">Задаваемый элемент.</param>
        /// <param name="command">Обработчик команды.</param>
        public static void SetCommand(this Control control, Command command)
        {
            control.Text = command.Text;
            control.BackgroundImage = command.Image;
            control.Visible = command.Visible;
            control.Enabled = command.Enabled;
            control.Name = command.Name;

            // Each anonymous handler captures the control, so the command's events keep it
            // reachable for as long as the command lives; nothing here unsubscribes them.
            command.TextChanged += delegate(object sender, EventArgs e) { control.Text = command.Text; };
            command.EnabledChanged += delegate(object sender, EventArgs e) { control.Enabled = command.Enabled; };
            command.ImageChanged += delegate(object sender, EventArgs e) { control.BackgroundImage = command.Image; };
            command.VisibleChanged += delegate(object sender, EventArgs e) { control.Visible = command.Visible; };
            // The handler ignores command.Checked and only flips the current look on every event:
            // a CheckBox switches between Button and Normal appearance, a Button between Standard
            // and Flat style, and other controls are left alone. The starting look is not taken
            // from command.Checked.
            command.CheckedChanged += delegate(object sender, EventArgs e)
            {
                if (control is CheckBox)
                    (control as CheckBox).Appearance = ((control as CheckBox).Appearance == Appearance.Button) ? Appearance.Normal : Appearance.Button;
                else if (control is Button)
                    (control as Button).FlatStyle = ((control as Button).FlatStyle == FlatStyle.Standard) ? FlatStyle.Flat : FlatStyle.Standard;
            };

            // The command's Click delegate is attached directly, so it receives the control as
            // sender.
            control.Click += command.Click;
            command.Tags.Add(control);
        }

        /// <summary>
        /// Устанавливает свое событие обработчика на событие Click и так же задает общие параметры для элемента  
        /// </summary>
        /// <param name="toolItem">Задаваемый элемент.</param>
        /// <param name="command">Обработчик команды.</param>
        public static void SetCommand(this ToolStripItem toolItem, Command command)
        {
            toolItem.Text = command.Text;
            // Menu items always show image and text; other items show only the image, or only the
            // text when command.Image is null. For example, a ToolStripButton bound to a command
            // without an image displays its text. The ImageChanged handler below repeats this
            // rule.
            toolItem.DisplayStyle = (toolItem is ToolStripMenuItem) ? ToolStripItemDisplayStyle.ImageAndText : (command.Image == null) ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.Image;
            toolItem.Image = command.Image;
            toolItem.Visible = command.Visible;
            toolItem.Enabled = command.Enabled;
            toolItem.Name = command.Name;
            toolItem.AutoToolTip = true;
            toolItem.ToolTipText = command.Description;

            command.TextChanged += delegate(object sender, EventArgs e) { toolItem.Text = command.Text; };
            command.EnabledChanged += delegate(object sender, EventArgs e) { toolItem.Enabled = command.Enabled; };
            command.ImageChanged += delegate(object sender, EventArgs e) { toolItem.DisplayStyle = (toolItem is ToolStripMenuItem) ? ToolStripItemDisplayStyle.ImageAndText : (command.Image == null) ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.Image; toolItem.Image = command.Image; };
            command.VisibleChanged += delegate(object sender, EventArgs e) { toolItem.Visible = command.Visible; };
            // Unlike the Control overload, buttons and menu items copy command.Checked directly,
            // so their checked state follows the command's value.
            if (toolItem is ToolStripButton)
            {
                ToolStripButton item = toolItem as ToolStripButton;
                item.Checked = command.Checked;
                command.CheckedChanged += delegate(object sender, EventArgs e) { item.Checked = command.Checked; };
            }

            if (toolItem is ToolStripMenuItem)
            {
                ToolStripMenuItem menuItem = toolItem as ToolStripMenuItem;
                menuItem.Checked = command.Checked;
                command.CheckedChanged += delegate(object sender, EventArgs e) { menuItem.Checked = command.Checked; };
                // Only menu items take shortcut keys, and they follow later KeysChanged events.
                menuItem.ShortcutKeys = command.Keys;
                command.KeysChanged += delegate(object sender, EventArgs e) { menuItem.ShortcutKeys = command.Keys; };
            }

            // ToolStripMenuItem derives from ToolStripDropDownItem, so menu items get this block
            // as well. Each delegate is checked for null when its event fires, so delegates
            // assigned to the command after binding are still called.
            if (toolItem is ToolStripDropDownItem)
            {
                (toolItem as ToolStripDropDownItem).DropDownOpening += delegate(object sender, EventArgs e) { if (command.DropDownOpening != null) command.DropDownOpening(sender, e); };
                (toolItem as ToolStripDropDownItem).DropDownOpened += delegate(object sender, EventArgs e) { if (command.DropDownOpened != null) command.DropDownOpened(sender, e); };
                (toolItem as ToolStripDropDownItem).DropDownClosed += delegate(object sender, EventArgs e) { if (command.DropDownClosed != null) command.DropDownClosed(sender, e); };
            }

            toolItem.Click += command.Click;
            command.Tags.Add(toolItem);
        }

    }
}
