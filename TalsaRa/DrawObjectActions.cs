/*
 * Static edits on the objects of one DrawPage. Every edit other than selection adds an
 * ActionRecord to the controller's log, carrying the document and page IDs, the time, a command
 * path such as Remove/Object and a payload that depends on the edit. Methods that take
 * tempSelected skip any object in that list, so it is neither changed nor recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DocOrg;
using DrawLib;

namespace TalsaRa
{
	internal static class DrawObjectActions
	{
		public static void SelectAll(DrawPage page)
		{
			page.SelectedObjects.AddRange(page.Objects);
			
			page.Update();
		}
		public static void UnselectAll(DrawPage page)
		{
			page.SelectedObjects.Clear();
			
			page.Update();
		}
		public static void DeleteSelected(DrawDoc doc, DrawPage page, List<DrawObject> tempSelected)
		{
			// Candidates are gathered by the Selected flag first and removed afterwards. The
			// recorded indexes are therefore positions in the list before any removal, in
			// ascending order; selecting the objects at 1 and 3 logs [1, 3].
			List<DrawObject> objects = new List<DrawObject>();
			List<int> indexes = new List<int>();
			
			for (int i = 0; i < page.Objects.Count; i++)
			{
				if (page.Objects[i].Selected && !tempSelected.Contains(page.Objects[i]))
				{
					objects.Add(page.Objects[i]);
					indexes.Add(i);
				}
			}
			
			Controller contr = Controller.GetController();
			
			foreach (DrawObject drawObject in objects)
				page.Objects.Remove(drawObject);

			contr.Log.AddAction(
				new ActionRecord(
					doc.ID,
					page.ID,
					DateTime.Now,
					new ActionCommand [] { ActionCommand.Remove, ActionCommand.Object },
					new object [] { objects.ToArray(), indexes.ToArray() }
				),
				true
			);
		}
		public static void DeleteAll(DrawDoc doc, DrawPage page)
		{
			Controller contr = Controller.GetController();
			
			// The log is written before Clear because ToArray copies the objects into a new array.
			// Clearing first would record an empty array.
			contr.Log.AddAction(
				new ActionRecord(
					doc.ID,
					page.ID,
					DateTime.Now,
					new ActionCommand [] { ActionCommand.Clear, ActionCommand.Object },
					new object [] { page.Objects.ToArray() }
				),
				true
			);
			
			page.Objects.Clear();
		}
		public static void BringToFrontSelected(DrawDoc doc, DrawPage page, List<DrawObject> tempSelected)
		{
			List<DrawObject> objects = new List<DrawObject>();
			List<int> oldIndexes = new List<int>();
			List<int> newIndexes = new List<int>();
			
			for (int i = 0; i < page.Objects.Count; i++)
			{
				if (page.Objects[i].Selected && !tempSelected.Contains(page.Objects[i]))
				{
					objects.Add(page.Objects[i]);
				}
			}
			
			Controller contr = Controller.GetController();
			
			// Each index is taken against the list as it stands after the earlier moves. With
			// [A,B,C,D,E] and B and D selected, B moves 1→4 giving [A,C,D,E,B], then D moves 2→4
			// giving [A,C,E,B,D]. The log holds old [1,2] and new [4,4].
			foreach (DrawObject drawObject in objects)
			{
				oldIndexes.Add(page.Objects.IndexOf(drawObject));
				page.Objects.Remove(drawObject);

				newIndexes.Add(page.Objects.Count);
				page.Objects.Add(drawObject);
			}
			
			contr.Log.AddAction(
				new ActionRecord(
					doc.ID,
					page.ID,
					DateTime.Now,
					new ActionCommand [] { ActionCommand.Change, ActionCommand.Object, ActionCommand.Index },
					new object [] { oldIndexes.ToArray(), newIndexes.ToArray() }
				),
				true
			);
		}
		public static void SendToBackSelected(DrawDoc doc, DrawPage page, List<DrawObject> tempSelected)
		{
			List<DrawObject> objects = new List<DrawObject>();
			List<int> oldIndexes = new List<int>();
			List<int> newIndexes = new List<int>();
			
			for (int i = 0; i < page.Objects.Count; i++)
			{
				if (page.Objects[i].Selected && !tempSelected.Contains(page.Objects[i]))
				{
					objects.Add(page.Objects[i]);
				}
			}
			
			Controller contr = Controller.GetController();
			
			// The k-th moved object is inserted at index k-1, so the moved objects keep their
			// relative order at the front. With [A,B,C,D,E] and B and D selected, B moves 1→0
			// giving [B,A,C,D,E], then D moves 3→1 giving [B,D,A,C,E]. The log holds old [1,3] and
			// new [0,1].
			foreach (DrawObject drawObject in objects)
			{
				oldIndexes.Add(page.Objects.IndexOf(drawObject));
				page.Objects.Remove(drawObject);

				newIndexes.Add(oldIndexes.Count - 1);
				page.Objects.Insert(oldIndexes.Count - 1, drawObject);
			}
			
			contr.Log.AddAction(
				new ActionRecord(
					doc.ID,
					page.ID,
					DateTime.Now,
					new ActionCommand [] { ActionCommand.Change, ActionCommand.Object, ActionCommand.Index },
					new object [] { oldIndexes.ToArray(), newIndexes.ToArray() }
				),
				true
			);
		}
		
		public static void RotateSelected(float angle, DrawDoc doc, DrawPage page, List<DrawObject> tempSelected)
		{
			List<string> selectedObjects = new List<string>();
			
			// This walks page.SelectedObjects, not the Selected flags. The log holds the object
			// IDs and the angle as passed.
			foreach (DrawObject drawObject in page.SelectedObjects)
			{
				if (!tempSelected.Contains(drawObject))
				{
					selectedObjects.Add(
						drawObject.ID
					);
					
					drawObject.Rotate(
						angle
					);
				}
			}
			
			page.Change();
			
			Controller contr = Controller.GetController();
			
			contr.Log.AddAction(
				new ActionRecord(
					doc.ID,
					page.ID,
					DateTime.Now,
					new ActionCommand [] { ActionCommand.Change, ActionCommand.Object, ActionCommand.Rotation },
					new object [] { selectedObjects.ToArray(), angle }
				),
				true
			);
		}
		public static void ScaleSelected(float scale, DrawDoc doc, DrawPage page, List<DrawObject> tempSelected)
		{
			List<string> selectedObjects = new List<string>();
			
			foreach (DrawObject drawObject in page.SelectedObjects)
			{
				if (!tempSelected.Contains(drawObject))
				{
					selectedObjects.Add(
						drawObject.ID
					);

					// scale is a target value, so each axis receives the ratio of the target to
					// its current factor: with ScaleX 2 and scale 3, the call gets 1.5. The log
					// stores the target, not the ratios.
					drawObject.Scale(
						scale / drawObject.ScaleX,
						scale / drawObject.ScaleY
					);
				}
			}
			
			page.Change();
			
			Controller contr = Controller.GetController();
			
			contr.Log.AddAction(
				new ActionRecord(
					doc.ID,
					page.ID,
					DateTime.Now,
					new ActionCommand [] { ActionCommand.Change, ActionCommand.Object, ActionCommand.Scale },
					new object [] { selectedObjects.ToArray(), scale }
				),
				true
			);
		}
	}
}
