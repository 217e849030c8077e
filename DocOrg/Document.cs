/*
 * Holds the shared state of a document: its ID, file path, name, owner, display state and tags. It
 * raises events when the document is renamed, saved, activated, deactivated or closed.
 * Constructors build it from a path, a URI, another document or serialized data. GetObjectData
 * writes the fields the serialization constructor reads back, but not Path, Uri, Password or
 * Modified. Load and Save clear Modified, and Change sets it only on a loaded, writable document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.Serialization;

namespace DocOrg {
    /// <summary>
    /// The base of every document: a printable, serializable file with a name, an owner and events.
    /// </summary>
    [Serializable]
    public abstract class Document : PrintDocument, IDocument, ISerializable {
        /// <summary>
        /// Starts empty so Path is never null, even after deserialization, which never sets it.
        /// </summary>
        private string path = "";
        private string name = "";
        /// <summary>
        /// Lets Dispose raise Closed only once however often it is called.
        /// </summary>
        private bool isClosed = false;

        /// <summary>
        /// The page being printed, counted from 0 by OnBeginPrint.
        /// </summary>
        protected int printPageCounter;

        public event DocEventHandler Activated;
        public event DocEventHandler Deactivated;
        public event DocEventHandler Closed;
        public event DocEventHandler Saved;
        public event DocEventHandler NameChanged;

        protected Document() {
            // Every constructor except the serialization one chains here, so a copy gets a fresh
            // GUID instead of its source's ID.
            this.ID = Guid.NewGuid().ToString();
            this.Tags = new Dictionary<string, object>();
        }

        protected Document(string path) : this() {
            this.Path = path;
            // For example, "docs/report.txt" gives "report". No handler can be attached to
            // NameChanged yet, so none runs here.
            this.Name = System.IO.Path.GetFileNameWithoutExtension(this.Path);
        }

        /// <summary>
        /// A file URI gives its local path and any other URI its original string, so Name comes
        /// from the last segment either way.
        /// </summary>
        protected Document(Uri uri) : this(uri.IsFile ? uri.LocalPath : uri.OriginalString) {
            this.Uri = uri;
        }

        /// <summary>
        /// Copies the descriptive state of a document; the copy gets its own ID.
        /// </summary>
        protected Document(Document doc) : this(doc.Path) {
            this.Uri = doc.Uri;
            this.Name = doc.Name;
            this.Owner = doc.Owner;
            this.Title = doc.Title;
            this.Description = doc.Description;
            this.Size = doc.Size;
            this.Scroll = doc.Scroll;
            this.ReadOnly = doc.ReadOnly;
            this.Password = doc.Password;
            // A new dictionary, so adding or removing tags on the copy leaves the source's set
            // unchanged; the values themselves are shared.
            this.Tags = new Dictionary<string, object>(doc.Tags);
        }

        /// <summary>
        /// Does not chain to this(), so ID comes from the stream, Path stays empty, Uri and
        /// Password stay null, and IsLoaded stays false.
        /// </summary>
        protected Document(SerializationInfo info, StreamingContext context) {
            this.ID = info.GetString("ID");
            this.Name = info.GetString("Name");
            this.Owner = (Owner)info.GetValue("Owner", typeof(Owner));
            this.Title = info.GetString("Title");
            this.Description = info.GetString("Description");
            this.Size = (Size)info.GetValue("Size", typeof(Size));
            this.Scroll = (ScrollParameters)info.GetValue("Scroll", typeof(ScrollParameters));
            // A stored null becomes an empty dictionary, keeping Tags non-null.
            this.Tags = (Dictionary<string, object>)info.GetValue("Tags", typeof(Dictionary<string, object>)) ?? new Dictionary<string, object>();
            this.ReadOnly = info.GetBoolean("ReadOnly");
        }

        /// <summary>
        /// Overrides should call this so every key the serialization constructor reads is present.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("ID", this.ID);
            info.AddValue("Name", this.Name);
            info.AddValue("Owner", this.Owner);
            info.AddValue("Title", this.Title);
            info.AddValue("Description", this.Description);
            info.AddValue("Size", this.Size);
            info.AddValue("Scroll", this.Scroll);
            info.AddValue("Tags", this.Tags);
            info.AddValue("ReadOnly", this.ReadOnly);
        }

        /// <summary>Unique ASCII key of the document (tree nodes, pipes, window captions).</summary>
        public string ID { get; private set; }

        public string Path {
            get { return this.path; }
            set { this.path = value ?? ""; }
        }

        public Uri Uri { get; set; }

        public string Name {
            get { return this.name; }
            set {
                // Null counts as empty, so setting null on an empty name raises nothing.
                if (this.name == (value ?? "")) return;
                this.name = value ?? "";
                if (this.NameChanged != null) this.NameChanged(this, new DocEventArgs(this, DocState.NameChanged));
            }
        }

        public string NameWithExtension {
            // The extension always comes from Path, e.g. Name "draft" with Path "a/report.txt"
            // gives "draft.txt".
            get { return this.Name + System.IO.Path.GetExtension(this.Path); }
        }

        public Owner Owner { get; set; }
        public bool Modified { get; set; }
        public bool IsLoaded { get; protected set; }
        public bool IsActive { get; private set; }
        public bool ReadOnly { get; set; }
        public string Password { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public Size Size { get; set; }
        public ScrollParameters Scroll { get; set; }
        public Dictionary<string, object> Tags { get; private set; }

        public virtual int Width {
            get { return this.Size.Width; }
            // Size is a struct property, so one side is changed by replacing the whole Size.
            set { this.Size = new Size(value, this.Size.Height); }
        }

        public virtual int Height {
            get { return this.Size.Height; }
            set { this.Size = new Size(this.Size.Width, value); }
        }

        /// <summary>
        /// Hides the PrintDocument property so subclasses can override it; code holding a
        /// PrintDocument reference still reaches the base property.
        /// </summary>
        public new virtual PageSettings DefaultPageSettings {
            get { return base.DefaultPageSettings; }
            set { base.DefaultPageSettings = value; }
        }

        public abstract bool IsEmpty { get; }

        public abstract Document Clone();

        public virtual bool Load() {
            // Only records the loaded state; overrides that read the file are expected to call
            // this when they finish.
            this.IsLoaded = true;
            this.Modified = false;
            return true;
        }

        public virtual bool Load(string password) {
            this.Password = password;
            this.IsLoaded = true;
            this.Modified = false;
            return true;
        }

        public virtual void Save() {
            this.Save(this.Path);
        }

        public virtual void Save(string path) {
            // Path and Name are updated before Saved is raised, so a new file name raises
            // NameChanged first, then Saved.
            this.Path = path;
            this.Name = System.IO.Path.GetFileNameWithoutExtension(this.Path);
            this.Modified = false;
            if (this.Saved != null) this.Saved(this, new DocEventArgs(this, DocState.Saved));
        }

        /// <summary>
        /// Marks a loaded, writable document as modified.
        /// </summary>
        public virtual void Change() {
            // Edits made before Load, or on a read-only document, leave Modified unchanged.
            if (this.IsLoaded && !this.ReadOnly) this.Modified = true;
        }

        public virtual void CalculateMaximumPage() {
        }

        public void Activate() {
            this.IsActive = true;
            if (this.Activated != null) this.Activated(this, new DocEventArgs(this, DocState.Activated));
        }

        public void Deactivate() {
            this.IsActive = false;
            if (this.Deactivated != null) this.Deactivated(this, new DocEventArgs(this, DocState.Deactivated));
        }

        public virtual void Undo() {
        }

        public virtual void Redo() {
        }

        protected override void OnBeginPrint(PrintEventArgs e) {
            // Reset before the base raises BeginPrint, so handlers and PrintPage start at page 0.
            this.printPageCounter = 0;
            base.OnBeginPrint(e);
        }

        /// <summary>
        /// Hides Component.Dispose. Closed is raised once, but base.Dispose runs on every call.
        /// </summary>
        public new virtual void Dispose() {
            if (!this.isClosed) {
                this.isClosed = true;
                this.IsLoaded = false;
                if (this.Closed != null) this.Closed(this, new DocEventArgs(this, DocState.Closed));
            }
            base.Dispose();
        }
    }
}
