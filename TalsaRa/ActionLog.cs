using System;
using System.Collections.Generic;
using System.IO;

namespace TalsaRa
{
    /// <summary>
    /// The log of actions: the records done on each document, undone and redone page by page, and sent to
    /// the peers; and the text log of the application.
    /// </summary>
    public sealed class ActionLog
    {
        #region Enum : ActionDateTimeKind

        /// <summary>
        /// Which side of a moment a range of records lies on.
        /// </summary>
        public enum ActionDateTimeKind
        {
            Before,
            After
        }

        #endregion

        #region Fields

        readonly object lockObject = new object();

        /// <summary>
        /// Records in effect, in the order they were done.
        /// </summary>
        readonly List<ActionRecord> records = new List<ActionRecord>();

        readonly Dictionary<string, List<ActionRecord>> undoRecords = new Dictionary<string, List<ActionRecord>>();
        readonly Dictionary<string, List<ActionRecord>> redoRecords = new Dictionary<string, List<ActionRecord>>();

        /// <summary>
        /// Time of the last undo: a change that leaves no record in effect.
        /// </summary>
        DateTime undoTime = DateTime.MinValue;

        StreamWriter writer;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when an action is added, undone or redone.
        /// </summary>
        public event EventHandler Changed;

        #endregion

        #region Properties

        /// <summary>
        /// Path of the application log file.
        /// </summary>
        public string LogPath { get; private set; }

        #endregion

        #region Actions

        /// <summary>
        /// Logs a done action and, if <paramref name="send"/>, sends it to the peers.
        /// </summary>
        public void AddAction(ActionRecord record, bool send)
        {
            lock (lockObject)
            {
                records.Add(record);

                if (record.Commands[0] == ActionCommand.Close && record.Commands[1] == ActionCommand.Document)
                {
                    undoRecords.Remove(record.DocID);
                    redoRecords.Remove(record.DocID);
                }
                else if (IsUndoable(record))
                {
                    GetList(undoRecords, record.DocID).Add(record);
                    // A new action drops what was undone on the same page (on a document action, in the whole document).
                    GetList(redoRecords, record.DocID).RemoveAll(r => IsDocAction(record) || r.PageID == record.PageID);
                }
            }

            if (send)
            {
                Controller.GetController().Send(new PacketItem[] { new PacketItem(PipeCommand.PACKET, PacketCommand.PACKET_NORMAL, record.TimeStamp, record) }, true);
            }
            OnChanged();
        }

        /// <summary>
        /// Undoes the last action done on the page or on its document.
        /// </summary>
        public void Undo(string docID, string pageID)
        {
            ActionRecord record;

            lock (lockObject)
            {
                record = Take(undoRecords, docID, pageID);
                if (record == null)
                    return;

                records.Remove(record);
                GetList(redoRecords, docID).Add(record);
                undoTime = DateTime.Now;
            }

            record.Undo();
            Controller.GetController().Send(new PacketItem[] { new PacketItem(PipeCommand.PACKET, PacketCommand.PACKET_UNDO, DateTime.Now, record) }, true);
            OnChanged();
        }

        /// <summary>
        /// Redoes the last action undone on the page or on its document.
        /// </summary>
        public void Redo(string docID, string pageID)
        {
            ActionRecord record;

            lock (lockObject)
            {
                record = Take(redoRecords, docID, pageID);
                if (record == null)
                    return;

                record.TimeStamp = DateTime.Now;
                records.Add(record);
                GetList(undoRecords, docID).Add(record);
            }

            record.Redo();
            Controller.GetController().Send(new PacketItem[] { new PacketItem(PipeCommand.PACKET, PacketCommand.PACKET_REDO, record.TimeStamp, record) }, true);
            OnChanged();
        }

        /// <summary>
        /// Whether there is an action to undo on the page.
        /// </summary>
        public bool IsUndo(string docID, string pageID)
        {
            lock (lockObject)
            {
                return Find(undoRecords, docID, pageID) >= 0;
            }
        }

        /// <summary>
        /// Whether there is an undone action to redo on the page.
        /// </summary>
        public bool IsRedo(string docID, string pageID)
        {
            lock (lockObject)
            {
                return Find(redoRecords, docID, pageID) >= 0;
            }
        }

        /// <summary>
        /// All records in effect, in the order they were done.
        /// </summary>
        public ActionRecord[] GetRange()
        {
            lock (lockObject)
            {
                return records.ToArray();
            }
        }

        /// <summary>
        /// The records in effect stamped before or after the time.
        /// </summary>
        public ActionRecord[] GetRange(DateTime time, ActionDateTimeKind kind)
        {
            lock (lockObject)
            {
                return records.FindAll(r => kind == ActionDateTimeKind.After ? r.TimeStamp > time : r.TimeStamp < time).ToArray();
            }
        }

        /// <summary>
        /// Whether a record in effect is stamped before or after the time; an undo counts as a change after it.
        /// </summary>
        public bool Contains(DateTime time, ActionDateTimeKind kind)
        {
            lock (lockObject)
            {
                return GetRange(time, kind).Length > 0 || (kind == ActionDateTimeKind.After && undoTime > time);
            }
        }

        static bool IsUndoable(ActionRecord record)
        {
            switch (record.Commands[0])
            {
                case ActionCommand.Add:
                case ActionCommand.Remove:
                case ActionCommand.Replace:
                case ActionCommand.Clear:
                case ActionCommand.Change:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Adding, removing, replacing or clearing pages belongs to the document, every other action to its page.
        /// </summary>
        static bool IsDocAction(ActionRecord record)
        {
            return string.IsNullOrEmpty(record.PageID)
                || (record.Commands.Length > 1 && record.Commands[1] == ActionCommand.Page && record.Commands[0] != ActionCommand.Change);
        }

        static List<ActionRecord> GetList(Dictionary<string, List<ActionRecord>> lists, string docID)
        {
            List<ActionRecord> list;
            if (!lists.TryGetValue(docID, out list))
                lists[docID] = list = new List<ActionRecord>();
            return list;
        }

        static int Find(Dictionary<string, List<ActionRecord>> lists, string docID, string pageID)
        {
            List<ActionRecord> list;
            if (docID == null || !lists.TryGetValue(docID, out list))
                return -1;
            return list.FindLastIndex(r => IsDocAction(r) || r.PageID == pageID);
        }

        static ActionRecord Take(Dictionary<string, List<ActionRecord>> lists, string docID, string pageID)
        {
            int index = Find(lists, docID, pageID);
            if (index < 0)
                return null;

            ActionRecord record = lists[docID][index];
            lists[docID].RemoveAt(index);
            return record;
        }

        void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        #endregion

        #region Application log

        /// <summary>
        /// Starts writing the application log to the file.
        /// </summary>
        public void StartApplicationLog(string path, bool append)
        {
            lock (lockObject)
            {
                if (writer != null)
                    writer.Close();

                LogPath = path;
                writer = new StreamWriter(path, append);
                writer.AutoFlush = true;
            }
        }

        /// <summary>
        /// Stops writing the application log; the file stays at <see cref="LogPath"/>.
        /// </summary>
        public void StopApplicationLog()
        {
            lock (lockObject)
            {
                if (writer != null)
                    writer.Close();
                writer = null;
            }
        }

        /// <summary>
        /// Writes a line to the application log, if it is started.
        /// </summary>
        public void AddApplicationRecord(string text, bool addTime)
        {
            lock (lockObject)
            {
                if (writer != null)
                    writer.WriteLine(addTime ? DateTime.Now + " " + text : text);
            }
        }

        #endregion
    }
}
