/*
 * A drop-down list whose entries are the five DashStyle values, each drawn as a 2-pixel horizontal
 * line in that style instead of as text.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TalsaRa
{
	sealed class DashStyleComboBox : ComboBox
	{
		private DashStyle[] DashStyles = new DashStyle[] { DashStyle.Solid, DashStyle.Dash,
			DashStyle.Dot, DashStyle.DashDot, DashStyle.DashDotDot };

		public DashStyleComboBox()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			DropDownStyle = ComboBoxStyle.DropDownList;

			FillLineTypes();
		}

		private void FillLineTypes()
		{
			Items.Clear();

			for (int i = 0; i < DashStyles.Length; i++)
				Items.Add(DashStyles[i]);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);
			e.DrawBackground();

			// Index is -1 when there is no item to draw, for example with no selection. Such calls
			// only get the background and the focus.
			if (e.Index >= 0 && e.Index <= DashStyles.Length - 1)
			{
				Rectangle r = e.Bounds;

				using (Pen pen = new Pen(e.ForeColor, 2))
				{
					pen.DashStyle = DashStyles[e.Index];

					e.Graphics.DrawLine(pen, r.X, r.Y + r.Height / 2, r.X + r.Width, r.Y + r.Height / 2);
				}
			}

			e.DrawFocusRectangle();
		}
	}
}
