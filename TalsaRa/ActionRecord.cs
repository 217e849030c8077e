/*
 * Stores one undoable edit to a drawing document and can reverse it with Undo or reapply it with
 * Redo. Commands holds a verb, a target kind and, for Change, the changed property, and Objects
 * holds that case's payload in slots each branch reads by position. Undo and Redo both resolve
 * DocID and PageID against the application's open documents through the shared controller before
 * acting, then change pages, objects or properties in place. Property changes are stored either as
 * old and new values, which each direction writes back, or as a single delta, which Undo subtracts
 * or divides out and Redo adds or multiplies back in.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using DrawLib;

namespace TalsaRa
{
    /// <summary>
    /// Records are serializable, and equality and hashing use only the ID, so two records with the
    /// same payload but different IDs are distinct.
    /// </summary>
    [Serializable]
    public class ActionRecord
    {
        /// <summary>
        /// Process-wide counter shared by every instance; each construction takes the current value
        /// as its ID and then increments it, so IDs run 0, 1, 2 and so on.
        /// </summary>
        static int count;

        /// <summary>
        /// Stores the arrays as given without copying, so later changes to them by the caller show
        /// up when the record is undone or redone.
        /// </summary>
        public ActionRecord(string docID, string pageID, DateTime timeStamp, ActionCommand[] commands, object[] objects)
        {
            // The post-increment means the first record gets ID "0" and the counter becomes 1.
            ID = (count++).ToString();
            DocID = docID;
            PageID = pageID;
            TimeStamp = timeStamp;
            Commands = commands;
            Objects = objects;
        }


        /// <summary>
        /// Hashes the ID string so the hash agrees with Equals, which also compares only IDs.
        /// </summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        /// <summary>
        /// Any object that is not an ActionRecord, including null, compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is ActionRecord && ID.Equals((obj as ActionRecord).ID));
        }

        public string ID { get; private set; }
        public string DocID { get; set; }
        public string PageID { get; set; }
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// Commands[0] selects the verb (Add, Remove, Replace, Clear, Change and others),
        /// Commands[1] selects Object, Page or Document, and for Change Commands[2] names the
        /// property; Change records need at least three entries.
        /// </summary>
        public ActionCommand[] Commands { get; set; }
        /// <summary>
        /// A positional payload whose slot types depend on the commands, for example drawing
        /// objects plus an int index array for Remove Object, or an id array plus a delta for
        /// Change Object Location.
        /// </summary>
        public object[] Objects { get; set; }

        /// <summary>
        /// Reverses the recorded edit. Verbs with no Undo branch, such as Open, Activate and
        /// AllowClose, reach the default and change nothing.
        /// </summary>
        public void Undo()
        {
            Controller controller = Controller.GetController();
            // The document stays null when DocID is empty or not open, and the page stays null
            // when there is no document or PageID is not in it; branches that use doc or page
            // assume the lookup succeeded.
            DrawLib.DrawDoc doc = null;
            DrawLib.DrawPage page = null;
            if (!String.IsNullOrEmpty(DocID) && controller.Application.Documents.Contains(DocID))
                doc = controller.Application.Documents[DocID] as DrawLib.DrawDoc;
            if (doc != null && !String.IsNullOrEmpty(PageID) && doc.Pages.Contains(PageID))
                page = doc.Pages[PageID];

            switch (Commands[0])
            {
                #region Add
                // Undoing an add removes the listed items from the page or document; Redo may have
                // inserted them at indexes, but removal finds each item wherever it now is.
                case ActionCommand.Add:
                    switch (Commands[1])
                    {
                        case ActionCommand.Object:
                            foreach (DrawLib.DrawObject item in Objects[0] as DrawLib.DrawObject[])
                            {
                                page.Objects.Remove(item);
                            }
                            break;
                        case ActionCommand.Page:
                            foreach (DrawLib.DrawPage item in Objects[0] as DrawLib.DrawPage[])
                            {
                                doc.Pages.Remove(item);
                            }
                            break;
                        default: //document, open
                            break;
                    }
                    break;
                #endregion
                #region Remove
                case ActionCommand.Remove:
                    switch (Commands[1])
                    {
                        case ActionCommand.Object:
                            // Objects[0] holds the removed objects and Objects[1] their former
                            // indexes, read pairwise by position, so both arrays must be the same
                            // length.
                            DrawLib.DrawObject[] objs = Objects[0] as DrawLib.DrawObject[];
                            int[] indxs = Objects[1] as int[];
                            // Reinserting in array order restores the original layout when the
                            // indexes ascend: from A,B,C,D with B(1) and D(3) removed, A,C becomes
                            // A,B,C and then A,B,C,D.
                            for (int i = 0; i < objs.Length; i++)
                            {
                                page.Objects.Insert(indxs[i], objs[i]);
                            }
                            break;
                        case ActionCommand.Page:
                            // For a page, Objects[0] is the single removed page and Objects[1] its
                            // boxed int index.
                            doc.Pages.Insert((int)Objects[1], Objects[0] as DrawLib.DrawPage);
                            break;
                        default: //document, open
                            break;
                    }
                    break;
                #endregion
                #region Replace
                case ActionCommand.Replace:
                    switch (Commands[1])
                    {
                        case ActionCommand.Object:
                            // Replace payload: Objects[0] holds the previous items, Objects[1] the
                            // new ones and Objects[2] their indexes; Undo writes the previous
                            // items back at those indexes.
                            DrawLib.DrawObject[] objs = Objects[0] as DrawLib.DrawObject[];
                            int[] indxs = Objects[2] as int[];
                            for (int i = 0; i < objs.Length; i++)
                            {
                                page.Objects[indxs[i]] = objs[i];
                            }
                            break;
                        case ActionCommand.Page:
                            doc.Pages[(int)Objects[2]] = (Objects[0] as DrawLib.DrawPage);
                            break;
                        default: //document, open
                            break;
                    }
                    break;
                #endregion
                #region Clear
                case ActionCommand.Clear:
                    switch (Commands[1])
                    {
                        case ActionCommand.Object:
                            // A clear emptied the list, so appending the saved items in their
                            // stored order rebuilds the original sequence.
                            page.Objects.AddRange(Objects[0] as DrawLib.DrawObject[]);
                            break;
                        case ActionCommand.Page:
                            doc.Pages.AddRange(Objects[0] as DrawLib.DrawPage[]);
                            break;
                        default: //document, open
                            break;
                    }
                    break;
                #endregion
                #region Change
                // Change records carry the property in Commands[2]; the object branch identifies
                // items by string id through the page's keyed object collection, not by position.
                case ActionCommand.Change:
                    #region Obj
                    switch (Commands[1])
                    {
                        case ActionCommand.Object:
                            #region Location
                            // The object branch runs several switches on Commands[2] one after
                            // another; their case labels are all different, so at most one of them
                            // acts for a given record.
                            switch (Commands[2])
                            {
                                case ActionCommand.Location:
                                    // Objects[1] is the translation delta that Redo applied;
                                    // undoing a move of (10, -5) translates each item by (-10, 5).
                                    PointF pt = (PointF)Objects[1];
                                    foreach (string id in Objects[0] as string[])
                                    {
                                        DrawObject item = page.Objects[id];
                                        item.Translate(-pt.X, -pt.Y);
                                    }
                                    page.Change();
                                    break;
                                case ActionCommand.Rotation:
                                    // Objects[1] is the rotation delta, so Undo rotates by its
                                    // negative.
                                    float rot = (float)Objects[1];
                                    foreach (string id in Objects[0] as string[])
                                    {
                                        DrawObject item = page.Objects[id];
                                        item.Rotate(-rot);
                                    }
                                    page.Change();
                                    break;
                                case ActionCommand.Scale:
                                    // The factor is relative: Redo multiplies the current scale
                                    // and Undo divides, so a ScaleX of 2 with factor 1.5 becomes 3
                                    // and returns to 2. The factor has to be non-zero for the
                                    // division to bring the old scale back.
                                    float scale = (float)Objects[1];
                                    foreach (string id in Objects[0] as string[])
                                    {
                                        DrawObject item = page.Objects[id];
                                        item.Scale(item.ScaleX / scale, item.ScaleY / scale);
                                    }
                                    page.Change();
                                    break;
                                // Rectangles restore whole bounds, and other shapes undo a single
                                // handle drag, so the type in Objects[1] depends on the kind of
                                // item listed.
                                case ActionCommand.LocationSize:
                                    foreach (string id in Objects[0] as string[])
                                    {
                                        DrawObject item = page.Objects[id];
                                        if (item is DrawRectangle)
                                        {
                                            // For a rectangle Objects[1] is its previous bounds
                                            // and Objects[2], used by Redo, the new bounds.
                                            item.Bounds = (RectangleF)Objects[1];
                                        }
                                        else
                                        {
                                            // For other shapes Objects[1] is the dragged handle's
                                            // index and Objects[2] the offset the drag applied,
                                            // which is subtracted from that handle's current
                                            // position.
                                            int ind = (int)Objects[1];
                                            pt = (PointF)Objects[2];
                                            item.SetHandlePoint(ind, new PointF(item.HandlePoints[ind].X - pt.X, item.HandlePoints[ind].Y - pt.Y));
                                        }
                                    }
                                    page.Change();
                                    break;
                            }
                            #endregion
                            #region Pen
                            switch (Commands[2])
                            {
                                case ActionCommand.DashStyle:
                                    #region DashStyle
                                    {
                                        string[] id = Objects[0] as string[];
                                        // Undo keeps one old dash style per item, aligned with the
                                        // id array, because the selected items may have had
                                        // different styles before a single new style was applied.
                                        DashStyle[] oldStyle = (DashStyle[])Objects[1];
                                        for (int i = 0; i < id.Length; i++)
                                        {
                                            DrawObject item = page.Objects[id[i]];
                                            item.Pen.DashStyle = oldStyle[i];
                                        }
                                        page.Change();
                                    }
                                    #endregion
                                    break;
                                case ActionCommand.Color:
                                    #region Color
                                    {
                                        string[] id = Objects[0] as string[];
                                        // Old pen colors are kept per item, in the same order as
                                        // the ids.
                                        Color[] oldColor = (Color[])Objects[1];
                                        for (int i = 0; i < id.Length; i++)
                                        {
                                            DrawObject item = page.Objects[id[i]];
                                            item.Pen.Color = oldColor[i];
                                        }
                                        page.Change();
                                    }
                                    #endregion
                                    break;
                                case ActionCommand.PenWidth:
                                    #region PenWidth
                                    {
                                        string[] id = Objects[0] as string[];
                                        // Old pen widths are kept per item, in the same order as
                                        // the ids.
                                        float[] oldWidth = (float[])Objects[1];
                                        for (int i = 0; i < id.Length; i++)
                                        {
                                            DrawObject item = page.Objects[id[i]];
                                            item.Pen.Width = oldWidth[i];
                                        }
                                        page.Change();
                                    }
                                    #endregion
                                    break;
                            }
                            #endregion
                            #region Text
                            switch (Commands[2])
                            {
                                case ActionCommand.Font:
                                    #region Font
                                    {
                                        string[] id = Objects[0] as string[];
                                        // Old fonts are kept per item; the items are cast to
                                        // DrawString, so the ids are expected to name text
                                        // objects.
                                        Font[] oldFont = (Font[])Objects[1];
                                        for (int i = 0; i < id.Length; i++)
                                        {
                                            DrawString item = page.Objects[id[i]] as DrawString;
                                            float eSize;
                                            using (Graphics g = controller.MainForm.CreateGraphics())
                                            {
                                                // Converts the font's point size to the main form's
                                                // vertical pixel size: 12 points at 96 DPI gives 96
                                                // * 12 / 72 = 16. The Graphics object is created and
                                                // disposed for each item.
                                                eSize = g.DpiY * oldFont[i].Size / 72;
                                            }
                                            item.EmSize = eSize;
                                            // The item gets its own clone, so the Font stored in
                                            // the record stays separate from the one on the object
                                            // and can be reused for later redos.
                                            item.Font = (Font)oldFont[i].Clone();
                                        }
                                        page.Change();
                                    }
                                    #endregion
                                    break;
                            }
                            #endregion
                            #region Shape
                            switch (Commands[2])
                            {
                                case ActionCommand.Fill:
                                    #region Filled
                                    {
                                        string[] id = Objects[0] as string[];
                                        // Old fill flags are kept per item, in the same order as
                                        // the ids.
                                        bool[] oldFilled = (bool[])Objects[1];
                                        for (int i = 0; i < id.Length; i++)
                                        {
                                            DrawObject item = page.Objects[id[i]];
                                            item.Filled = oldFilled[i];
                                        }
                                        page.Change();
                                    }
                                    #endregion
                                    break;
                            }
                            #endregion
                            #region Other
                            switch (Commands[2])
                            {
                                case ActionCommand.Index:
                                    #region ZOrder
                                    {
                                        // Objects[0] holds the indexes objects were moved from and
                                        // Objects[1] the indexes they were moved to, paired by
                                        // position.
                                        int[] oldIndxs = Objects[0] as int[];
                                        int[] newIndxs = Objects[1] as int[];
                                        // Redo applied the moves first to last, and each move
                                        // shifts the positions of the others, so Undo reverses
                                        // them last to first. Each step takes the object out of
                                        // the slot the matching move put it in and returns it to
                                        // its old slot.
                                        for (int i = oldIndxs.Length - 1; i >= 0; i--)
                                        {
                                            DrawObject item = page.Objects[newIndxs[i]];
                                            page.Objects.RemoveAt(newIndxs[i]);
                                            page.Objects.Insert(oldIndxs[i], item);
                                        }
                                    }
                                    #endregion
                                    break;
                                case ActionCommand.String:
                                    #region String
                                    {
                                        // Objects[0] is a single id, Objects[1] the previous text
                                        // and Objects[2] the new text.
                                        DrawString item = page.Objects[(string)Objects[0]] as DrawString;
                                        item.String = (string)Objects[1];
                                        page.Change();
                                    }
                                    #endregion
                                    break;
                            }
                            #endregion
                            break;
                        #endregion
                        #region Doc
                        // Page changes either store old and new values in Objects[0] and
                        // Objects[1], or a single delta in Objects[0] for Size and Rotation.
                        case ActionCommand.Page:
                            switch (Commands[2])
                            {
                                case ActionCommand.Location:
                                    // Objects[0] holds the page's previous location.
                                    page.Location = (PointF)Objects[0];
                                    break;
                                case ActionCommand.LocationSize:
                                    // Objects[0] holds the page's previous bounds.
                                    page.Bounds = (RectangleF)Objects[0];
                                    break;
                                case ActionCommand.Size:
                                    // Size is stored as a difference: with a page at 800x600 and a
                                    // delta of (100, 50), Redo gives 900x650 and Undo subtracts
                                    // the delta to give 800x600 again.
                                    SizeF size = (SizeF)Objects[0];
                                    page.Size = new SizeF(page.Size.Width - size.Width, page.Size.Height - size.Height);
                                    break;
                                case ActionCommand.Color:
                                    // Restores the previous background color, then marks the
                                    // document as changed rather than the page.
                                    page.BackColor = (Color)Objects[0];
                                    doc.Change();
                                    break;
                                case ActionCommand.Rotation:
                                    // Subtracts the rotation delta that Redo adds.
                                    page.Rotation -= (float)Objects[0];
                                    break;
                                // Page scale changes have no effect in either direction.
                                case ActionCommand.Scale:
                                default:
                                    break;
                            }
                            break;
                            #endregion
                    }
                    break;
                #endregion
                default:
                    break;
            }
        }

        /// <summary>
        /// Reapplies the recorded edit, including the document-level verbs Open, AllowClose and
        /// Activate, which Undo does not handle. It reads the new-value slots where Undo reads the
        /// old ones.
        /// </summary>
        public void Redo()
        {
            Controller controller = Controller.GetController();
            DrawLib.DrawDoc doc = null;
            DrawLib.DrawPage page = null;
            // Resolves the document and page the same way as Undo, with the same null results when
            // either ID is missing or not found.
            if (!String.IsNullOrEmpty(DocID) && controller.Application.Documents.Contains(DocID))
                doc = controller.Application.Documents[DocID] as DrawLib.DrawDoc;
            if (doc != null && !String.IsNullOrEmpty(PageID) && doc.Pages.Contains(PageID))
                page = doc.Pages[PageID];

            switch (Commands[0])
            {
                #region Events
                // Marks the resolved document's ID as allowed to close in the controller's
                // foreign-document map; the document must have resolved.
                case ActionCommand.AllowClose:
                    switch (Commands[1])
                    {
                        case ActionCommand.Document:
                            controller.ForeignDocs[doc.ID] = true;
                            break;
                    }
                    break;
                // Objects[0] holds the document; it is added to the application's collection first
                // and then loaded.
                case ActionCommand.Open:
                    switch (Commands[1])
                    {
                        case ActionCommand.Document:
                            controller.Application.Documents.Add(Objects[0] as DocOrg.Document);
                            (Objects[0] as DocOrg.Document).Load();
                            break;
                    }
                    break;
                #endregion
                #region Add
                case ActionCommand.Add:
                    switch (Commands[1])
                    {
                        case ActionCommand.Object:
                            DrawLib.DrawObject[] objs = Objects[0] as DrawLib.DrawObject[];
                            // A payload with one slot means the objects were appended, so they are
                            // appended again; otherwise Objects[1] gives each object's insertion
                            // index, used pairwise.
                            if (Objects.Length == 1)
                            {
                                page.Objects.AddRange(objs);
                            }
                            else
                            {
                                int[] indxs = Objects[1] as int[];
                                for (int i = 0; i < objs.Length; i++)
                                {
                                    page.Objects.Insert(indxs[i], objs[i]);
                                }
                            }
                            break;
                        case ActionCommand.Page:
                            DrawLib.DrawPage[] lst = Objects[0] as DrawLib.DrawPage[];
                            // For pages, the second slot is a single int start index, and the
                            // whole array is inserted there as one block.
                            if (Objects.Length == 1)
                            {
                                doc.Pages.AddRange(lst);
                            }
                            else
                            {
                                doc.Pages.InsertRange((int)Objects[1], lst);
                            }
                            break;
                        default: //document, open
                            break;
                    }
                    break;
                #endregion
                #region Remove
                case ActionCommand.Remove:
                    switch (Commands[1])
                    {
                        case ActionCommand.Object:
                            // Removes each recorded object by reference.
                            foreach (DrawLib.DrawObject item in Objects[0] as DrawLib.DrawObject[])
                            {
                                page.Objects.Remove(item);
                            }
                            break;
                        case ActionCommand.Page:
                            // Removes the single page stored in Objects[0]; the index in
                            // Objects[1] is only needed by Undo.
                            doc.Pages.Remove(Objects[0] as DrawLib.DrawPage);
                            break;
                        default: //document, open
                            break;
                    }
                    break;
                #endregion
                #region Replace
                case ActionCommand.Replace:
                    switch (Commands[1])
                    {
                        case ActionCommand.Object:
                            // Writes the new items from Objects[1] at the indexes in Objects[2],
                            // where Undo writes the old items from Objects[0].
                            DrawLib.DrawObject[] objs = Objects[1] as DrawLib.DrawObject[];
                            int[] indxs = Objects[2] as int[];
                            for (int i = 0; i < objs.Length; i++)
                            {
                                page.Objects[indxs[i]] = objs[i];
                            }
                            break;
                        case ActionCommand.Page:
                            doc.Pages[(int)Objects[2]] = Objects[1] as DrawLib.DrawPage;
                            break;
                        default: //document, open
                            break;
                    }
                    break;
                #endregion
                #region Activate
                // Makes the resolved document or page active. Both come from the ID lookup, so an
                // unresolved ID passes null.
                case ActionCommand.Activate:
                    switch (Commands[1])
                    {
                        case ActionCommand.Document:
                            controller.Application.ActiveDocument = doc;
                            break;
                        case ActionCommand.Page:
                            doc.ActivePage = page;
                            break;
                        default: //document, open
                            break;
                    }
                    break;
                #endregion
                #region Clear
                // Empties the page's objects or the document's pages; Undo appends the saved items
                // from Objects[0] again.
                case ActionCommand.Clear:
                    switch (Commands[1])
                    {
                        case ActionCommand.Object:
                            page.Objects.Clear();
                            break;
                        case ActionCommand.Page:
                            doc.Pages.Clear();
                            break;
                        default: //document, open
                            break;
                    }
                    break;
                #endregion
                #region Change
                case ActionCommand.Change:
                    #region Obj
                    switch (Commands[1])
                    {
                        case ActionCommand.Object:
                            #region Location
                            switch (Commands[2])
                            {
                                case ActionCommand.Location:
                                    // Applies the stored translation delta directly, where Undo
                                    // applies its negative.
                                    PointF pt = (PointF)Objects[1];
                                    foreach (string id in Objects[0] as string[])
                                    {
                                        DrawObject item = page.Objects[id];
                                        item.Translate(pt.X, pt.Y);
                                    }
                                    page.Change();
                                    break;
                                case ActionCommand.Rotation:
                                    float rot = (float)Objects[1];
                                    foreach (string id in Objects[0] as string[])
                                    {
                                        DrawObject item = page.Objects[id];
                                        item.Rotate(rot);
                                    }
                                    page.Change();
                                    break;
                                case ActionCommand.Scale:
                                    // Multiplies each item's current scale by the stored factor.
                                    float scale = (float)Objects[1];
                                    foreach (string id in Objects[0] as string[])
                                    {
                                        DrawObject item = page.Objects[id];
                                        item.Scale(item.ScaleX * scale, item.ScaleY * scale);
                                    }
                                    page.Change();
                                    break;
                                // Rectangles take the new bounds from Objects[2]; other shapes add
                                // the offset in Objects[2] to the handle whose index is in
                                // Objects[1].
                                case ActionCommand.LocationSize:
                                    foreach (string id in Objects[0] as string[])
                                    {
                                        DrawObject item = page.Objects[id];
                                        if (item is DrawRectangle)
                                        {
                                            item.Bounds = (RectangleF)Objects[2];
                                        }
                                        else
                                        {
                                            int ind = (int)Objects[1];
                                            pt = (PointF)Objects[2];
                                            item.SetHandlePoint(ind, new PointF(item.HandlePoints[ind].X + pt.X, item.HandlePoints[ind].Y + pt.Y));
                                        }
                                    }
                                    page.Change();
                                    break;
                            }
                            #endregion
                            #region Pen
                            switch (Commands[2])
                            {
                                case ActionCommand.DashStyle:
                                    #region DashStyle
                                    {
                                        // Redo keeps one new dash style in Objects[2] and applies
                                        // it to every listed item, while Undo reads the per-item
                                        // old styles from Objects[1].
                                        DashStyle newStyle = (DashStyle)Objects[2];
                                        foreach (string id in Objects[0] as string[])
                                        {
                                            DrawObject item = page.Objects[id];
                                            item.Pen.DashStyle = newStyle;
                                        }
                                        page.Change();
                                    }
                                    #endregion
                                    break;
                                case ActionCommand.Color:
                                    #region Color
                                    {
                                        // One new color in Objects[2] is applied to every listed
                                        // item.
                                        Color newColor = (Color)Objects[2];
                                        foreach (string id in Objects[0] as string[])
                                        {
                                            DrawObject item = page.Objects[id];
                                            item.Pen.Color = newColor;
                                        }
                                        page.Change();
                                    }
                                    #endregion
                                    break;
                                case ActionCommand.PenWidth:
                                    #region PenWidth
                                    {
                                        // One new pen width in Objects[2] is applied to every
                                        // listed item.
                                        float newWidth = (float)Objects[2];
                                        foreach (string id in Objects[0] as string[])
                                        {
                                            DrawObject item = page.Objects[id];
                                            item.Pen.Width = newWidth;
                                        }
                                        page.Change();
                                    }
                                    #endregion
                                    break;
                            }
                            #endregion
                            #region Text
                            switch (Commands[2])
                            {
                                case ActionCommand.Font:
                                    #region Font
                                    {
                                        // The new font in Objects[2] is applied to every listed
                                        // text item, each getting its own clone and an em size
                                        // taken from the form's vertical DPI.
                                        Font newFont = (Font)Objects[2];
                                        foreach (string id in Objects[0] as string[])
                                        {
                                            DrawString item = page.Objects[id] as DrawString;
                                            float eSize;
                                            using (Graphics g = controller.MainForm.CreateGraphics())
                                            {
                                                eSize = g.DpiY * newFont.Size / 72;
                                            }
                                            item.EmSize = eSize;
                                            item.Font = (Font)newFont.Clone();
                                        }
                                        page.Change();
                                    }
                                    #endregion
                                    break;
                            }
                            #endregion
                            #region Shape
                            switch (Commands[2])
                            {
                                case ActionCommand.Fill:
                                    #region Filled
                                    {
                                        // One new fill flag in Objects[2] is applied to every
                                        // listed item.
                                        bool newFilled = (bool)Objects[2];
                                        foreach (string id in Objects[0] as string[])
                                        {
                                            DrawObject item = page.Objects[id];
                                            item.Filled = newFilled;
                                        }
                                        page.Change();
                                    }
                                    #endregion
                                    break;
                            }
                            #endregion
                            #region Other
                            switch (Commands[2])
                            {
                                case ActionCommand.Index:
                                    #region ZOrder
                                    {
                                        int[] oldIndxs = Objects[0] as int[];
                                        int[] newIndxs = Objects[1] as int[];
                                        // Moves run first to last: from A,B,C, moving index 0 to 2
                                        // removes A to give B,C and then inserts it at 2 to give
                                        // B,C,A. Undo reverses the same pair with remove at 2 and
                                        // insert at 0.
                                        for (int i = 0; i < oldIndxs.Length; i++)
                                        {
                                            DrawObject item = page.Objects[oldIndxs[i]];
                                            page.Objects.RemoveAt(oldIndxs[i]);
                                            page.Objects.Insert(newIndxs[i], item);
                                        }
                                    }
                                    #endregion
                                    break;
                                case ActionCommand.String:
                                    #region String
                                    {
                                        DrawString item = page.Objects[(string)Objects[0]] as DrawString;
                                        // Applies the new text from Objects[2], where Undo applies
                                        // the old text from Objects[1].
                                        item.String = (string)Objects[2];
                                        page.Change();
                                    }
                                    #endregion
                                    break;
                            }
                            #endregion
                            break;
                        #endregion
                        #region Doc
                        // Page changes read the new value from Objects[1], or add the delta in
                        // Objects[0] for Size and Rotation.
                        case ActionCommand.Page:
                            switch (Commands[2])
                            {
                                case ActionCommand.Location:
                                    page.Location = (PointF)Objects[1];
                                    break;
                                case ActionCommand.LocationSize:
                                    page.Bounds = (RectangleF)Objects[1];
                                    break;
                                case ActionCommand.Size:
                                    // Adds the stored size difference to the page's current size,
                                    // the inverse of Undo's subtraction.
                                    SizeF size = (SizeF)Objects[0];
                                    page.Size = new SizeF(page.Size.Width + size.Width, page.Size.Height + size.Height);
                                    break;
                                case ActionCommand.Color:
                                    // Applies the new background color and marks the owning
                                    // document as changed.
                                    page.BackColor = (Color)Objects[1];
                                    doc.Change();
                                    break;
                                case ActionCommand.Rotation:
                                    // Adds the rotation delta to the page's current rotation.
                                    page.Rotation += (float)Objects[0];
                                    break;
                                case ActionCommand.Scale:
                                default:
                                    break;
                            }
                            break;
                            #endregion
                    }
                    break;
                #endregion
                default:
                    break;
            }
        }
    }
}
