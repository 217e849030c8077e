/*
 * A docking window that shows one DrawDoc on a DrawBox that fills it. Setting Document subscribes
 * the form to the document's events. The handlers run on the UI thread through InvokeIfNeeded and
 * keep the shown page and the title in step: an owner prefix, the name, and '*' while the document
 * is modified. Closing the form asks VirtualBoard.CloseDoc to close a loaded document and cancels
 * the close when CloseDoc refuses. The document's Closed event in turn closes the form. A private
 * Blink property flashes the title on a one-second timer.
 */
using System;
using System.Timers;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;
using DrawLib;
using DocOrg;
using ToolkitLib;

namespace TalsaRa
{
    sealed class DrawForm : DockContent
    {
        #region Private fileds

        DrawLib.DrawDoc doc;
        DrawBox drawBox;
        /// <summary>
        /// Set while OnFormClosing runs, so a nested close request, such as DocumentClosed calling
        /// Close, returns at once.
        /// </summary>
        bool isFormClosing;
        /// <summary>
        /// Backing field of Blink. The timer is created on the first blink and reused after that.
        /// </summary>
        bool blink;
        System.Timers.Timer timer;
                        
        #endregion
        
        #region Public constructors
        
        /// <summary>
        /// Создать екземпляр класса
        /// </summary>
        public DrawForm()
        {
            Init();
        }

        /// <summary>
        /// Создать екземпляр класса
        /// </summary>
        /// <param name="doc">Документ</param>
        public DrawForm(DrawLib.DrawDoc doc) : this()
        {                                    
            // The chained constructor runs Init first, so drawBox exists before the Document
            // setter uses it.
            Document = doc;
        }
        
        #endregion
        
        #region Private methods
        
        void Init()
        {
            InitControls();
            InitEvents();
        }

        void InitControls()
        {
            InitDrawBox();
        }

        void InitDrawBox()
        {
            drawBox = new DrawBox();
            drawBox.Dock = DockStyle.Fill;
            // The box background takes the slide around color, which shows outside the page.
            drawBox.BackColor = Controller.GetController().Options.SlideOptions.SlideAroundColor;

            drawBox.ContextMenuStrip = Toolkit.CreateDrawDocContextMenu();

            Controls.Add(drawBox);
        }

        void DocumentActivated(object sender, DocEventArgs e)
        {
            if (!IsDisposed)
            {
                this.InvokeIfNeeded(() =>
                {
                    if (!IsActivated)
                    {
                        Activate();
                    }
                });
            }
        }
        
        void DocumentChanged(object sender, DrawDocEventArgs e)
        {
            if (!IsDisposed)
            {
                this.InvokeIfNeeded(() =>
                {
                    drawBox.Page = this.Document.ActivePage;
                    // Trimming before appending keeps exactly one star: "Doc" becomes "Doc*" and
                    // "Doc*" stays "Doc*".
                    this.Text = this.Text.TrimEnd('*') + '*';
                });
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (this.isFormClosing)
            {
                return;
            }
            this.isFormClosing = true;
            Controller c = Controller.GetController();
            c.Log.AddApplicationRecord("Closing document", true);

            // Only a loaded document goes through CloseDoc. The second argument is false only when
            // the MDI parent is closing. The third is false when the controller is marked
            // MustClosed, or when the close comes from an application exit, Task Manager or a
            // Windows shutdown.
            if (this.Document.IsLoaded)
            {
                if (!VirtualBoard.CloseDoc(this.Document, e.CloseReason != CloseReason.MdiFormClosing, !(c.MustClosed || e.CloseReason == CloseReason.ApplicationExitCall 
                    || e.CloseReason == CloseReason.TaskManagerClosing || e.CloseReason == CloseReason.WindowsShutDown)))
                {
                    // On refusal the close is cancelled and the flag is cleared, so a later close
                    // request can run.
                    e.Cancel = true;
                    this.isFormClosing = false;
                    return;
                }
            }
            this.isFormClosing = false;
            e.Cancel = false;
        }

        void DocumentClosed(object sender, DocEventArgs e)
        {
            this.Close();
        }

        void DocumentActivePageIndexChanged(object sender, EventArgs e)
        {
            if (!IsDisposed)
            {
                this.InvokeIfNeeded(() =>
                {
                    drawBox.Page = this.Document.ActivePage;
                });                
            }
        }

        void DocumentSaved(object sender, DocEventArgs e)
        {
            if (!IsDisposed)
            {
                this.InvokeIfNeeded(() =>
                {
                    // After a save the title is rebuilt without the '*'. The owner's name is
                    // prefixed only when the document's owner differs from the controller's owner.
                    this.Text = (this.Document.Owner.Equals(Controller.GetController().Owner) ? null : this.Document.Owner.Name + " - ")
                        + this.Document.Name;
                });
            }
        }

        void InitEvents()
        {
            // The DrawBox is disposed together with the form.
            this.Disposed += (sender, e) =>
            {
                if(this.DrawBox != null)
                {
                    this.DrawBox.Dispose();
                }
            };
        }

        string BlinkText
        {
            get;
            set;
        }

        bool Blink
        {
            get
            {
                return blink;
            }
            set
            {
                // Switching on stores the current title in BlinkText. Switching off restores that
                // title. In both cases the timer's Enabled flag then follows the new value.
                if (value && !this.Blink)
                {
                    this.BlinkText = this.Text;
                    if (timer == null)
                    {
                        timer = new System.Timers.Timer();
                        timer.Interval = 1000;
                        timer.Elapsed += (sender, e) =>
                        {
                            // Elapsed fires off the UI thread, hence InvokeIfNeeded. The title
                            // alternates between BlinkText and a run of spaces twice its length,
                            // so "Doc" alternates with six spaces.
                            string text = new string(' ', this.BlinkText.Length * 2);
                            this.InvokeIfNeeded(() =>
                            {
                                this.Text = this.Text != this.BlinkText ? this.BlinkText : text;
                            });
                        };
                    }                    
                }
                else if (this.Blink)
                {
                    this.Text = this.BlinkText;
                }
                if(timer != null && this.timer.Enabled != value)
                {
                    this.timer.Enabled = value;
                }
                this.blink = value;
            }
        }
        #endregion
        
        #region Public properties

        /// <summary>
        /// Холст документа
        /// </summary>
        public DrawBox DrawBox
        {
            get
            {
                return drawBox;
            }
        }
                        
        /// <summary>
        /// Документ
        /// </summary>
        public DrawLib.DrawDoc Document
        {
            get
            {
                return doc;
            }
            set
            {
                doc = value;

                // doc is assigned first, so Document here already refers to value.
                Text = (!value.Owner.Equals(Controller.GetController().Owner) ? value.Owner.Name + " - " : null) + value.Name + (Document.Modified ? "*" : null);

                drawBox.Page = value.ActivePage;
            
                Document.Activated += DocumentActivated;
                Document.Changed += DocumentChanged;
                Document.Closed += DocumentClosed;
                Document.ActivePageIndexChanged += DocumentActivePageIndexChanged;
                Document.Saved += DocumentSaved;
                // A rename rebuilds the title from the name and the modified mark only, without
                // the owner prefix.
                Document.NameChanged += new DocEventHandler((o, e) => 
                    {
                        Text = Document.Name + (Document.Modified ? "*" : null);
                    });
            }
        }
        #endregion
    }
}
