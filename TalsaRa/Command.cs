/*
 * Describes one program command (its name, caption, tooltip description, shortcut keys, image and
 * visible, enabled and checked states) and keeps the UI elements that use it in step. Tags holds
 * those elements. The Description setter copies the text into the tooltip of each ToolStripItem
 * there. The Click and DropDown handler properties detach the previous handler from each matching
 * tagged element and attach the new one. The Text, Image, Keys, Visible, Enabled and Checked
 * setters store the value and raise a matching change event for outside subscribers. A setter
 * updates only the elements that are already in Tags when it runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TalsaRa
{
    /// <summary>
    /// Команда програми
    /// </summary>
    public sealed class Command
    {
        #region Private fields

        /// <summary>
        /// Backing fields for the public properties. Name is the only property whose setter neither
        /// raises an event nor touches the tagged elements.
        /// </summary>
        string name;
        string text;
        string descr;
        Keys keys;
        Image image;
        /// <summary>
        /// These flags are never set by any constructor, so they start at the bool default of
        /// false: a new command is invisible, disabled and unchecked until its properties are
        /// assigned.
        /// </summary>
        bool isVisible;
        bool isEnabled;
        bool isChecked;

        #endregion

        #region Public constructors

        /// <summary>
        /// Сосздать экземпляр класса
        /// </summary>
        public Command()
        {
            // Every other constructor chains down to this one, so Tags is never null on a
            // constructed command; the Description setter and the handler properties iterate it
            // without a null check.
            Tags = new List<object>();
        }

        /// <summary>
        /// Сосздать экземпляр класса
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="description">Описание команды</param>
        /// <param name="text">Заголовок команды</param>
        public Command(string name, string description, string text) : this()
        {
            // Assigning through the properties rather than the fields still runs the setter logic,
            // but Tags is empty and no event can have subscribers yet during construction, so
            // nothing outside the object is touched.
            this.Name = name;
            this.Description = description;
            this.Text = text;
        }

        /// <summary>
        /// Сосздать экземпляр класса
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="description">Описание команды</param>
        /// <param name="text">Заголовок команды</param>
        /// <param name="image">Изображение</param>
        public Command(string name, string description, string text, Image image) : this(name, description, text)
        {
            // Goes through the Image setter, whose ImageChanged event has no subscribers yet at
            // this point.
            this.Image = image;
        }

        /// <summary>
        /// Сосздать экземпляр класса
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="description">Описание команды</param>
        /// <param name="text">Заголовок команды</param>
        /// <param name="image">Изображение</param>
        /// <param name="keys">Клавиши быстрого доступа</param>
        public Command(string name, string description, string text, Image image, Keys keys)
            : this(name, description, text, image)
        {
            // Set last, after the chained constructors have filled name, description, text and
            // image.
            this.Keys = keys;
        }

        #endregion
        
        #region Public properties

        /// <summary>
        /// Список элементов конторла, использующих команду
        /// </summary>
        internal List<object> Tags
        {
            // The setter is private, but the list itself is mutable by any code in the assembly;
            // that code adds the elements the command should drive.
            get;
            private set;
        }

        /// <summary>
        /// Имя команды
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Описание команды
        /// </summary>
        public string Description
        {
            get
            {
                return descr;
            }
            set
            {
                descr = value;
                // Only ToolStripItem entries get the tooltip; Control entries in Tags are left
                // unchanged. An element added to Tags later keeps its own tooltip until
                // Description is assigned again.
                foreach (object obj in Tags)
                {
                    if (obj is ToolStripItem)
                    {
                        (obj as ToolStripItem).ToolTipText = value;
                    }
                }
            }
        }

        /// <summary>
        /// Заголовок команды
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                // The event fires on every assignment, even when the new value equals the old one.
                // The null check skips raising it when no one has subscribed.
                if (TextChanged != null)
                {
                    TextChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Изображение
        /// </summary>
        public Image Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
                if (ImageChanged != null)
                {
                    ImageChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Клавиши быстрого доступа
        /// </summary>
        public Keys Keys
        {
            get
            {
                return keys;
            }
            set
            {
                keys = value;
                if (KeysChanged != null)
                {
                    KeysChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Видимость
        /// </summary>
        public bool Visible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                // Like the other state setters, this one only stores the flag and notifies;
                // applying the visibility to the tagged elements is left to the VisibleChanged
                // subscribers.
                if (VisibleChanged != null)
                {
                    VisibleChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Доступность
        /// </summary>
        public bool Enabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                if (EnabledChanged != null)
                {
                    EnabledChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Выделенность или включенность
        /// </summary>
        public bool Checked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                if (CheckedChanged != null)
                {
                    CheckedChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Внешний обработчик события изменения заголовка
        /// </summary>
        public event EventHandler TextChanged;

        /// <summary>
        /// Внешний обработчик события изменения изображения
        /// </summary>
        public event EventHandler ImageChanged;

        /// <summary>
        /// Внешний обработчик события изменения клавиш быстрого доступа
        /// </summary>
        public event EventHandler KeysChanged;

        /// <summary>
        /// Внешний обработчик события изменения видимости
        /// </summary>
        public event EventHandler VisibleChanged;

        /// <summary>
        /// Внешний обработчик события изменения доступности
        /// </summary>
        public event EventHandler EnabledChanged;

        /// <summary>
        /// Внешний обработчик события изменения выделенности и включенности
        /// </summary>
        public event EventHandler CheckedChanged;

        /// <summary>
        /// Внешний обработчик события открывания выпадающего списка
        /// </summary>
        public EventHandler DropDownOpening
        {
            get
            {
                return dropDownOpening;
            }
            set
            {
                // Tags may mix controls and tool strip items, so only ToolStripDropDownItem
                // entries are rewired here.
                foreach (object o in this.Tags)
                {
                    if (o is ToolStripDropDownItem)
                    {
                        ToolStripDropDownItem item = (o as ToolStripDropDownItem);
                        // The getter still returns the previous handler here, because the field is
                        // overwritten only after the loop. That lets the old handler be removed
                        // before the new one is added. Removing a null handler does nothing, and
                        // assigning the same handler twice leaves it attached once.
                        item.DropDownOpening -= DropDownOpening;
                        item.DropDownOpening += value;
                    }
                }
                // Must stay after the loop; storing first would make the removal above detach the
                // new handler instead of the old one.
                dropDownOpening = value;
            }
        }

        /// <summary>
        /// Внешний обработчик события открытия выпадающего списка
        /// </summary>
        public EventHandler DropDownOpened
        {
            get
            {
                return dropDownOpened;
            }
            set
            {
                foreach (object o in this.Tags)
                {
                    if (o is ToolStripDropDownItem)
                    {
                        ToolStripDropDownItem item = (o as ToolStripDropDownItem);
                        // Same remove-then-add order as DropDownOpening: the field still holds the
                        // old handler during the loop.
                        item.DropDownOpened -= DropDownOpened;
                        item.DropDownOpened += value;
                    }
                }
                dropDownOpened = value;
            }
        }

        /// <summary>
        /// Внешний обработчик события закрытия меню
        /// </summary>
        public EventHandler DropDownClosed
        {
            get
            {
                return dropDownClosed;
            }
            set
            {
                foreach (object o in this.Tags)
                {
                    if (o is ToolStripDropDownItem)
                    {
                        ToolStripDropDownItem item = (o as ToolStripDropDownItem);
                        // Same pattern again; the old handler is read through the getter before
                        // the field changes below.
                        item.DropDownClosed -= DropDownClosed;
                        item.DropDownClosed += value;
                    }
                }
                dropDownClosed = value;
            }
        }

        /// <summary>
        /// Внешний обработчик события нажатия команды
        /// </summary>
        public EventHandler Click
        {
            get
            {
                return click;
            }
            set
            {
                // Click exists on both Control and ToolStripItem, which are unrelated types, so
                // each needs its own cast. Entries of any other type are skipped.
                foreach (object o in this.Tags)
                {
                    if (o is Control)
                    {
                        Control item = (o as Control);
                        // The getter yields the handler attached by the previous assignment, so it
                        // is detached before the new one is added.
                        item.Click -= Click;
                        item.Click += value;
                    }
                    else if (o is ToolStripItem)
                    {
                        ToolStripItem item = (o as ToolStripItem);
                        item.Click -= Click;
                        item.Click += value;
                    }
                }
                // Stored only after every tagged element has been switched to the new handler.
                click = value;
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Backing fields for the handler properties. They stay null until first assigned, and the
        /// property getters return them as they are.
        /// </summary>
        EventHandler dropDownOpening;
        EventHandler dropDownOpened;
        EventHandler dropDownClosed;
        EventHandler click;

        #endregion        
    }
}
