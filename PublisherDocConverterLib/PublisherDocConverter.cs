/*
 * Turns a publication into a drawing document: each page is saved as a temporary PNG, loaded as
 * one image on a new page, then deleted.
 */
using OfficeOrg;
using DocOrg;
using DrawLib;
using System.IO;

namespace PublisherDocConverterLib
{
	public class PublisherDocConverter : DocConverter<PublisherDoc>
	{
		public PublisherDocConverter()
		{
		    
		}

		/// <summary>
		/// Each page of the publication becomes a page of pictures, as Publisher saves it.
		/// </summary>
		public override T1 Convert<T1>(PublisherDoc doc, params object[] parameters)
		{
			DrawDoc drawDoc = new DrawDoc(doc.Path);
			// Pages are indexed from 1, so the loop runs up to Count inclusive.
			for (int i = 1; i <= doc.Document.Pages.Count; i++)
			{
				string file = Path.Combine(Path.GetTempPath(), doc.ID + "_" + i + ".png");
				doc.Document.Pages[i].SaveAsPicture(file);
				drawDoc.Pages.Add(new DrawPage(new DrawObject[] { new DrawImage(LoadImage(file)) }));
				File.Delete(file);
			}
			// Yields null when T1 is neither DrawDoc nor a type it converts to by reference.
			return drawDoc as T1;
		}

		public static string FilterString
		{
			get { return "*.pub"; }
		}

		public static string FilterDescription
		{
			get { return "Publisher files"; }
		}
	}
}
