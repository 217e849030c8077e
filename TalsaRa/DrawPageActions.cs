/*
 * Applies a rotation offset or a new size to each given page and logs one ActionRecord per page.
 * The main form is refreshed once, after the loop.
 */
using System;

using System.Drawing;

using DocOrg;
using DrawLib;

namespace TalsaRa
{
	internal static class DrawPageActions
	{
		public static void Rotate(float angleOffset, DrawDoc doc, DrawPage[] pages)
		{
			Controller contr = Controller.GetController();
			
			foreach (DrawPage page in pages)
			{
				// Rotation is relative, and the logged value is the offset, not the resulting
				// angle.
				page.Rotation += angleOffset;
				
				contr.Log.AddAction(
					new ActionRecord(
						doc.ID,
						page.ID,
						DateTime.Now,
						new ActionCommand [] { ActionCommand.Change, ActionCommand.Page, ActionCommand.Rotation },
						new object [] { angleOffset }
					),
					true
				);
			}
			
			contr.MainForm.Refresh();
		}
		public static void Resize(SizeF newSize, DrawDoc doc, DrawPage[] pages)
		{
			Controller contr = Controller.GetController();
			
			foreach (DrawPage page in pages)
			{
				// The log stores the change rather than the new size, computed per page: 800x600
				// resized to 1024x768 records (224, 168).
				SizeF delta = new SizeF(newSize.Width - page.Size.Width, newSize.Height - page.Size.Height);
				page.Size = newSize;
				
				contr.Log.AddAction(
					new ActionRecord(
						doc.ID,
						page.ID,
						DateTime.Now,
						new ActionCommand [] { ActionCommand.Change, ActionCommand.Page, ActionCommand.Size },
						new object [] { delta }
					),
					true
				);
			}

			contr.MainForm.Refresh();
		}
	}
}
