/*
 * Keeps its own ordered list of selected tree nodes so several can be selected, and paints
 * selected nodes with the system highlight colors itself. Every change goes through the nested
 * collection, which recolors nodes, calls UpdateSelection to point the base control's single
 * selection at the last node in the list, and raises SelectedNodeChanged on adds and removals. The
 * new SelectedNode property reads and writes that same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace TalsaRa
{
    internal class NetTreeView : TreeView
    {
        public NetTreeView()
            : base()
        {
            // Created here so the collection exists before SelectedNode or UpdateSelection use it.
            SelectedNodes = new TreeViewSelectedNodeCollection(this);
        }

        /// <summary>
        /// Коллекция соответствует списку выделенных элементов TreeView. 
        /// "Новый" выделенный элемент добавляет в конец коллекции. 
        /// </summary>
        public class TreeViewSelectedNodeCollection : List<TreeNode>
        {
            private NetTreeView TreeView { get; set; }

            public TreeViewSelectedNodeCollection(NetTreeView parent)
                : base()
            {
                TreeView = parent;
            }
            /// <summary>
            /// These members hide rather than override the List methods, so recoloring and events
            /// happen only when they are called through this collection type. Adding a node already
            /// in the list does nothing; without MultiSelect the list is cleared first, so it holds
            /// at most one node.
            /// </summary>
            public void Add(TreeNode item)
            {
                if (Contains(item)) return;
                if (!TreeView.MultiSelect) Clear();

                base.Add(item);
                item.BackColor = SystemColors.Highlight;
                item.ForeColor = SystemColors.HighlightText;

                TreeView.UpdateSelection();

                if (TreeView.SelectedNodeChanged != null)
                    TreeView.SelectedNodeChanged(TreeView, EventArgs.Empty);
            }

            public void AddRange(IEnumerable<TreeNode> collection)
            {
                // Without MultiSelect only the first element is kept, so passing three nodes
                // leaves a one-node selection; an empty sequence just clears the selection.
                if (!TreeView.MultiSelect)
                {
                    Clear();
                    if (collection.Count() > 0)
                        Add(collection.ElementAt(0));
                }
                else
                    foreach (TreeNode node in collection)
                        Add(node);

                TreeView.UpdateSelection();
            }

            /// <summary>
            /// Restores the control's colors on every node and empties the list, but raises no
            /// SelectedNodeChanged.
            /// </summary>
            public void Clear()
            {
                foreach (TreeNode node in this)
                {
                    node.BackColor = TreeView.BackColor;
                    node.ForeColor = TreeView.ForeColor;
                }

                base.Clear();
                TreeView.UpdateSelection();
            }

            public void Remove(TreeNode item)
            {
                item.BackColor = TreeView.BackColor;
                item.ForeColor = TreeView.ForeColor;
                base.Remove(item);

                TreeView.UpdateSelection();

                if (TreeView.SelectedNodeChanged != null)
                    TreeView.SelectedNodeChanged(TreeView, EventArgs.Empty);
            }

            public void RemoveAt(int index)
            {
                this[index].BackColor = TreeView.BackColor;
                this[index].ForeColor = TreeView.ForeColor;
                base.RemoveAt(index);

                TreeView.UpdateSelection();

                if (TreeView.SelectedNodeChanged != null)
                    TreeView.SelectedNodeChanged(TreeView, EventArgs.Empty);
            }

            public void RemoveRange(int index, int count)
            {
                // Resets colors on the nodes at index through index + count - 1 before removing
                // them; index 1 with count 2 resets items 1 and 2.
                for (int i = index; i < index + count; i++)
                {
                    this[i].BackColor = TreeView.BackColor;
                    this[i].ForeColor = TreeView.ForeColor;
                }
                base.RemoveRange(index, count);

                TreeView.UpdateSelection();

                if (TreeView.SelectedNodeChanged != null)
                    TreeView.SelectedNodeChanged(TreeView, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Получает или устанавливает коллекцию выделенных элементов TreeView
        /// </summary>
        public TreeViewSelectedNodeCollection SelectedNodes { get; private set; }

        /// <summary>
        /// Получает или устанавливает выделенный элемент TreeView
        /// </summary>
        public new TreeNode SelectedNode
        {
            get
            {
                // The most recently added node counts as the selected one; an empty list gives
                // null.
                if (SelectedNodes.Count <= 0) return null;
                else return SelectedNodes[SelectedNodes.Count - 1];
            }
            set
            {
                // Assigning a node already in the list leaves the list and its order unchanged;
                // any other value replaces the whole selection, and null just clears it.
                if (!SelectedNodes.Contains(value))
                {
                    SelectedNodes.Clear();
                    if (value != null)
                        SelectedNodes.Add(value);
                }
            }
        }

        public void UpdateSelection()
        {
            // Copies the last selected node into the base control's own selection, so the native
            // selection follows the list.
            base.SelectedNode = SelectedNode;
        }

        /// <summary>
        ///  Получает или устанавливает возможность выделять множественные элементы в TreeView
        /// </summary>
        public bool MultiSelect { get; set; }


        public event EventHandler SelectedNodeChanged;
    }
}
