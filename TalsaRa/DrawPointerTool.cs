/*
 * Acts as a selection tool. Clicks and hover pick objects within 5 page units, and dragging either
 * moves the selection or pulls one handle of one object. Dragging on empty space selects by
 * rectangle, arrow and page keys nudge the selection, and a double click opens an in-place text
 * editor for a DrawString. Mouse down sets isMouseDown, isTranslate and isResize and stores the
 * start point; mouse move applies the change live; mouse up logs it and resets the flags. Finished
 * moves, resizes and text edits go to the controller's action log, and the page is marked changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DrawLib;
using MathLib;
using ConfigOrg;

namespace TalsaRa
{
	internal sealed class DrawPointerTool : DrawTool
	{
		/// <summary>
		/// Start and current points are kept both in scrolled control coordinates and in page
		/// coordinates; -1 means not set yet, which PageSelection checks.
		/// </summary>
		private Point startPoint = new Point(-1, -1);
		private Point curPoint = new Point(-1, -1);
		private Point startPagePoint = new Point(-1, -1);
		private Point curPagePoint = new Point(-1, -1);
		/// <summary>
		/// Index of the dragged handle in resizeObj.HandlePoints.
		/// </summary>
		private int pointNumber;
		private DrawObject resizeObj;
		public event EventHandler SelectedObjectChanged;

		private bool isTranslate;
		private bool isCreateBox;
		private bool isTextChanged;

		private DrawString drawString;

		/// <summary>
		/// Position before a drag: the last selected object's location for a move, or the grabbed
		/// handle's point for a resize; the logged offset is measured from it.
		/// </summary>
		private PointF objPoint;
		/// <summary>
		/// Rectangle bounds before a resize, logged as the old value.
		/// </summary>
		private RectangleF objBounds;

		public DrawPointerTool()
		{
			TempSelected = new List<DrawObject>();
		}

		protected override void OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			Controller controller = Controller.GetController();

			// Arrows move the selection by 1 page unit; Page Up (Prior) and Page Down (Next) move
			// it 10 units vertically. The log records all ids with the single offset applied to
			// each.
			if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right ||
				e.KeyCode == Keys.Up || e.KeyCode == Keys.Down ||
				e.KeyCode == Keys.Next || e.KeyCode == Keys.Prior)
			{
				PointF pf = PointF.Empty;

				switch (e.KeyCode)
				{
					case Keys.Left:
						pf = new PointF(-1.0f, 0);
						break;
					case Keys.Right:
						pf = new PointF(1.0f, 0);
						break;
					case Keys.Up:
						pf = new PointF(0, -1.0f);
						break;
					case Keys.Down:
						pf = new PointF(0, 1.0f);
						break;
					case Keys.Prior:
						pf = new PointF(0, -10.0f);
						break;
					case Keys.Next:
						pf = new PointF(0, 10.0f);
						break;
				}

				List<string> ids = new List<string>();

				foreach (DrawObject obj in Control.Page.SelectedObjects)
				{
					obj.Translate(pf.X, pf.Y);
					ids.Add(obj.ID);
				}

				if (!pf.IsEmpty)
				{
					controller.Log.AddAction(new ActionRecord(controller.Application.ActiveDocument.ID, 
						Control.Page.ID, DateTime.Now, new ActionCommand[] { ActionCommand.Change,
						ActionCommand.Object, ActionCommand.Location }, 
						new object[] { ids.ToArray(), pf }), true);

					Control.Page.Change();
				}
			}
		}

		public override void Dispose()
		{
			// An open edit box is taken to be the page control's first child; committing it keeps
			// the edit when the tool is disposed.
			if (Control != null && drawString != null && Control.Controls.Count > 0)
			{
				CreateString(Control.Controls[0]);
			}

			base.Dispose();
		}

		private void CreateString(Control control)
		{
			if (isCreateBox && drawString != null)
			{
				// Cleared first so that a second call, such as a LostFocus following an Escape,
				// does nothing.
				isCreateBox = false;

				// Unchanged text removes the box without a log entry or page change.
				if (drawString.String.Equals(control.Text))
				{
					Control.Controls.Remove(control);
					return;
				}

				Controller controller = Controller.GetController();

				if (controller.Application.ActiveDocument != null)
				{
					// The record holds the string's id, its old text and the new text.
					controller.Log.AddAction(new ActionRecord(controller.Application.ActiveDocument.ID, 
						Control.Page.ID, DateTime.Now, new ActionCommand[] { 
						ActionCommand.Change, ActionCommand.Object, ActionCommand.String }, 
						new object[] { drawString.ID, 
						drawString.String, control.Text }), true);

					drawString.String = control.Text;
				}

				Control.Controls.Remove(control);
				Control.Page.Change();

				drawString = null;
			}
		}

		protected override void OnMouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (!Test())
			{
				return;
			}

			ClearTempSelected();

			Controller controller = Controller.GetController();

			startPoint = ToScrollPoint(e.Location);
			startPagePoint = ToDrawPoint(startPoint);

			if (e.Button == MouseButtons.Left && Control.Page.Contains(startPoint))
			{
				// Only the first DrawString among the hit objects gets an editor.
				DrawObject[] objects = Control.Page.GetObjects(startPagePoint, 5f);

				if (objects != null)
				{
					foreach (DrawObject obj in objects)
					{
						if (obj is DrawString)
						{
							drawString = obj as DrawString;
							isCreateBox = true;
							isTextChanged = false;

							RichTextBox richTextBox = new RichTextBox();
							richTextBox.Parent = Control;
							richTextBox.ScrollBars = RichTextBoxScrollBars.Both;
							richTextBox.WordWrap = false;
							// The box sits 10 pixels up and left of the string and is 20 pixels
							// larger each way; AutoScrollPosition is negative when scrolled.
							// Example: scroll (-30, 0), page at (20, 20), string at (100, 50)
							// gives (80, 60).
							richTextBox.Location = new Point((int)(Control.AutoScrollPosition.X + Control.Page.Location.X + obj.Location.X - 10.0f), 
								(int)(Control.AutoScrollPosition.Y + Control.Page.Location.Y + obj.Location.Y - 10.0f));
							richTextBox.Size = new Size((int)obj.Size.Width + 20, (int)obj.Size.Height + 20);
							richTextBox.Font = drawString.Font;
							richTextBox.BackColor = Control.Page.BackColor;
							richTextBox.ForeColor = obj.Pen.Color;
							richTextBox.Lines = drawString.String.Split(new char[] { '\n' }, StringSplitOptions.None);
							richTextBox.Focus();

							richTextBox.LostFocus += new EventHandler((sender1, e1) => CreateString(sender1 as Control));
							richTextBox.KeyDown += new KeyEventHandler((sender1, e1) => {
								if (e1.KeyCode == Keys.Escape)
								{
									CreateString(sender1 as Control);
								}
							});
							// Only the first text change in an edit session marks the page
							// changed.
							richTextBox.TextChanged += new EventHandler((sender1, e1) => {
								if (!isTextChanged)
								{
									isTextChanged = true;
									Control.Page.Change();
								}
							});

							break;
						}
					}
				}
			}
		}

		protected override void OnMouseDown(object sender, MouseEventArgs e)
		{
			if (!Test())
			{
				return;
			}

			ClearTempSelected();

			Controller controller = Controller.GetController();

			startPoint = ToScrollPoint(e.Location);
			startPagePoint = ToDrawPoint(startPoint);

			if (e.Button == MouseButtons.Left && Control.Page.Contains(startPoint))
			{
				isMouseDown = true;
				isTranslate = false;

				DrawObject drawObj = Control.Page.GetObject(startPagePoint, 5f);

				if (drawObj != null)
				{
					isTranslate = true;

					// Unless exactly Ctrl is held, the click replaces the selection; with Ctrl it
					// adds to it.
					if (System.Windows.Forms.Control.ModifierKeys != Keys.Control)
					{
						Control.Page.SelectedObjects.Clear();
					}

					if (!drawObj.Selected)
					{
						Control.Page.SelectedObjects.Add(drawObj);
					}

					// the move is measured on the last selected object (see OnMouseUp)
					objPoint = Control.Page.SelectedObjects[Control.Page.SelectedObjects.Count - 1].Location;

					// не в режиме resize (change size)
					if (!isResize && drawObj.Selected)
					{
						// Grabbing a handle within 5 units of the click switches from moving to
						// resizing this one object; for rectangles, the bounds are kept for the
						// log.
						PointF[] points = drawObj.HandlePoints;

						for (int i = 0; i < points.Length; i++)
						{
							// если это одна из маркеров выделенного объекта
							if (Math2D.GetDistance(startPagePoint, points[i]) <= 5)
							{
								pointNumber = i;
								resizeObj = drawObj;
								objPoint = points[i];

								if (drawObj is DrawRectangle)
								{
									objBounds = (drawObj as DrawRectangle).Bounds;
								}

								isResize = true;
								break;
							}
						}
					}
				}
				else if (System.Windows.Forms.Control.ModifierKeys != Keys.Control)
				{
					// Clicking empty space without Ctrl clears the selection; isTranslate stays
					// false, so mouse up does a rectangle selection.
					Control.Page.SelectedObjects.Clear();
				}

				// Raised on every left press inside the page, whether or not the selection
				// changed.
				if (SelectedObjectChanged != null)
				{
					SelectedObjectChanged(this, EventArgs.Empty);
				}

				Control.Page.Update();
			}
		}

		protected override void OnMouseUp(object sender, MouseEventArgs e)
		{
			if (!Test())
			{
				return;
			}

			Controller controller = Controller.GetController();

			if (isMouseDown)
			{
				// не в режиме resize (change size)
				if (isTranslate && !isResize)
				{
					List<string> ids = new List<string>();
					PointF pf = PointF.Empty;

					foreach (DrawObject drawObj in Control.Page.SelectedObjects)
					{
						ids.Add(drawObj.ID);

						// The offset of the last selected object is kept, since all selected
						// objects move by the same amount.
						pf = new PointF(drawObj.Location.X - objPoint.X, drawObj.Location.Y - objPoint.Y);
					}

					if (!pf.IsEmpty)
					{
						controller.Log.AddAction(new ActionRecord(controller.Application.ActiveDocument.ID, 
							Control.Page.ID, DateTime.Now, new ActionCommand[] { 
							ActionCommand.Change, ActionCommand.Object, ActionCommand.Location }, 
							new object[] { 
							ids.ToArray(), pf }), true);

						Control.Page.Change();
					}
				}
				else if (isResize)
				{
					// Rectangles are logged with bounds before and after; other objects with the
					// handle index and how far that handle moved.
					if (resizeObj is DrawRectangle)
					{
						controller.Log.AddAction(new ActionRecord(controller.Application.ActiveDocument.ID, 
							Control.Page.ID, DateTime.Now, new ActionCommand[] { 
							ActionCommand.Change, ActionCommand.Object, ActionCommand.LocationSize }, 
							new object[] { new string[] { resizeObj.ID }, 
							objBounds, 
							(resizeObj as DrawRectangle).Rectangle }), true);
					}
					else
					{
						controller.Log.AddAction(new ActionRecord(controller.Application.ActiveDocument.ID, 
							Control.Page.ID, DateTime.Now, new ActionCommand[] { 
							ActionCommand.Change, ActionCommand.Object, ActionCommand.LocationSize }, 
							new object[] { new string[] { resizeObj.ID }, 
							pointNumber, 
							new PointF(resizeObj.HandlePoints[pointNumber].X - objPoint.X, 
							resizeObj.HandlePoints[pointNumber].Y - objPoint.Y) }), true);
					}

					Control.Page.Change();
				}
				else
				{
					// A rectangle drag adds every object inside PageSelection to the existing
					// selection.
					DrawObject[] objects = Control.Page.GetObjects(PageSelection);

					if (objects != null)
					{
						foreach (DrawObject drawObj in objects)
						{
							Control.Page.SelectedObjects.Add(drawObj);
						}

						if (SelectedObjectChanged != null)
						{
							SelectedObjectChanged(this, EventArgs.Empty);
						}
					}
				}

				// Resetting the flags ends the gesture; later moves without a press only do hover
				// highlighting.
				isMouseDown = isResize = isTranslate = false;
			}
		}

		/// <summary>
		/// Undoes hover selection: each object selected only by hovering is deselected and removed
		/// from the page selection.
		/// </summary>
		private void ClearTempSelected()
		{
			foreach (DrawObject obj in TempSelected)
			{
				obj.Selected = false;
				Control.Page.SelectedObjects.Remove(obj);
			}

			TempSelected.Clear();
		}

		public List<DrawObject> TempSelected { get; private set; }

		protected override void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!Test())
			{
				return;
			}

			// Mouse moves are ignored while the text editor is open.
			if (isCreateBox)
			{
				return;
			}

			curPoint = ToScrollPoint(e.Location);
			SetCursor(curPoint);
			curPagePoint = ToDrawPoint(curPoint);

			Controller controller = Controller.GetController();

			if (isMouseDown)
			{
				// не в режиме resize (change size)
				if (isTranslate && !isResize)
				{
					int nx, ny;

					// The move is incremental: each event translates by the distance since the
					// previous one, then the start point advances. Example: start (10, 10), cursor
					// (13, 12) gives Translate(3, 2) and a new start of (13, 12).
					nx = curPagePoint.X - startPagePoint.X;
					ny = curPagePoint.Y - startPagePoint.Y;

					foreach (DrawObject obj in Control.Page.SelectedObjects)
					{
						obj.Translate(nx, ny);
						startPoint = curPoint;
						startPagePoint = curPagePoint;
					}

					Control.Page.Update();
				}
				else if (isResize)
				{
					resizeObj.SetHandlePoint(pointNumber, curPagePoint);

					if (resizeObj is DrawRectangle)
					{
						// For rectangles, the handle index is re-read as the one within 1 unit of
						// the cursor, so later moves keep dragging the handle that lies under it.
						for (int i = 0; i < resizeObj.HandlePoints.Length; i++)
						{
							if (Math2D.GetDistance(resizeObj.HandlePoints[i], curPagePoint) <= 1)
							{
								pointNumber = i;
								break;
							}
						}
					}

					startPoint = curPoint;
					startPagePoint = curPagePoint;

					Control.Page.Update();
				}
				else
				{
					// Dragging on empty space shows the region cursor and a dashed frame from the
					// press point.
					Control.Cursor = Toolkit.GetCursorResource(
						ProgramInfo.AssemblyName + ".Resources.SelectRegion.cur");

					if (Control.Page.Contains(curPoint))
					{
						DrawReversibleRectangle(startPoint, curPoint);
					}
				}
			}
			else
			{
				// Hover: an object within 5 units replaces any earlier hover selection, and the
				// cursor becomes SizeAll over one of its handles.
				DrawObject drawObj = Control.Page.GetObject(curPagePoint, 5f);

				if (drawObj != null)
				{
					ClearTempSelected();

					if (!drawObj.Selected)
					{
						Control.Page.SelectedObjects.Add(drawObj);
						TempSelected.Add(drawObj);
					}

					foreach (PointF point in drawObj.HandlePoints)
					{
						if (Math2D.GetDistance(curPagePoint, point) <= 5)
						{
							Control.Cursor = Cursors.SizeAll;
							break;
						}
					}

					Control.Page.Update();
				}
				else if (TempSelected.Count > 0)
				{
					ClearTempSelected();
					Control.Page.Update();
				}
			}
		}

		private void DrawReversibleRectangle(PointF point1, PointF point2)
		{
			// Repainting clears the previous frame before the new one is drawn.
			Control.Refresh();

			// refresh parent control (is doubled because there is a bug with display)
			Controller.GetController().MainForm.Refresh();

			Point newPoint1 = Control.PointToScreen(new Point((int)point1.X, (int)point1.Y));
			Point newPoint2 = Control.PointToScreen(new Point((int)point2.X, (int)point2.Y));

			Rectangle rect;

			rect = new Rectangle();
			// Corners are normalized so dragging up or left works. Example: (50, 40) and (20, 70)
			// give location (20, 40), size (30, 30).
			rect.Location = new Point(Math.Min(newPoint1.X, newPoint2.X), Math.Min(newPoint1.Y, newPoint2.Y));
			rect.Size = new Size(Math.Abs(newPoint1.X - newPoint2.X), Math.Abs(newPoint1.Y - newPoint2.Y));

			// The frame is drawn only when it lies wholly inside the page's screen rectangle.
			if (Control.RectangleToScreen(new Rectangle(Point.Round(Control.Page.Location), Size.Round(Control.Page.ViewSize))).Contains(rect))
			{
				ControlPaint.DrawReversibleFrame(rect, Color.White, FrameStyle.Dashed);
			}
		}

		private Rectangle PageSelection
		{
			get
			{
				// Empty until the mouse has moved at least once with this tool.
				if (curPagePoint.X == -1 ||
					curPagePoint.Y == -1)
				{
					return Rectangle.Empty;
				}

				// Page-coordinate rectangle spanned by the press point and the current point,
				// normalized like the drawn frame.
				return new Rectangle(new Point(Math.Min(startPagePoint.X, curPagePoint.X),
					Math.Min(startPagePoint.Y, curPagePoint.Y)),
					new Size(Math.Abs(startPagePoint.X - curPagePoint.X),
					Math.Abs(startPagePoint.Y - curPagePoint.Y)));
			}
		}
	}
}
