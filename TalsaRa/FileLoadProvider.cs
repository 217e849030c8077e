/*
 * Turns a list of file names into documents. Native drawing files open directly, and other files
 * go to the Document plugins, where the first supporting type creates the document. Archives are
 * unpacked into the temp folder and loaded as a directory. Each result passes through DocConverter
 * and has its Path and Uri cleared.
 */
using System;
using System.IO;
using System.Collections.Generic;

using DocOrg;
using DrawLib;

namespace TalsaRa
{
	class FileLoadProvider : LoadProvider
	{
		public string[] FileNames { get; set; }

		public FileLoadProvider(string[] fileNames, HtmlCapture capture)
			: base(capture)
		{
			FileNames = fileNames;
		}

		public override Document[] Load()
		{
			List<Document> docs = new List<Document>();

			Document doc;

			foreach (string fileName in FileNames)
			{
				// Any exception skips only the current file; the rest still load.
				try
				{
					// doc is declared outside the loop, so it is reset here. Otherwise a file no
					// plugin accepts would reuse the previous file's document.
					doc = null;

					if (DrawDoc.IsSupportedFormat(fileName))
					{
						doc = new DrawDoc(fileName);
					}
					else
					{
						bool directory = false;

						Controller control = Controller.GetController();

						foreach (Plugin plugin in control.Plugins[typeof(Document).ToString()])
						{
							if (FindPlugin(plugin, docs, this.HtmlCapture, fileName, ref doc, ref directory)) break;
						}

						// FindPlugin has already added the archive's contents, so conversion is
						// skipped for them.
						if (directory) continue;
					}

					doc = DocConverter.Convert(doc, HtmlCapture);

					if (doc != null)
					{
						doc.Owner = Controller.GetController().Owner;
						doc.Path = null;
						doc.Uri = null;

						docs.Add(doc);
					}
				}
				catch { }
			}

			return docs.ToArray();
		}

		private static bool FindPlugin(Plugin plugin, List<Document> docs, HtmlCapture capture, string fileName, ref Document doc, ref bool isDir)
		{
			string temp;

			foreach (string type in plugin.GetTypes(false))
			{
				if (type == "PdfSharpDoc" || type == "InfoPathDoc" || !plugin.HasMethod(type, "IsSupportedFormat")) continue;

				// A type without IsInstalled counts as installed; a type that has it is used only
				// when it returns true.
				bool hasInstalled = plugin.HasProperty(type, "IsInstalled");

				if ((bool)plugin.InvokeMethod(type, "IsSupportedFormat", null, fileName))
					if ((hasInstalled && (bool)plugin.InvokeProperty(type, "IsInstalled", null, null)) || !hasInstalled)
					{
						if (type == "ArchiveDoc")
						{
							doc = (Document)plugin.CreateInstance(type, fileName);
							doc.Load();

							temp = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(doc.Path));

							if (plugin.HasMethod(type, "Decompress"))
							{
								// An earlier folder of the same name is deleted first, so old
								// files don't mix with this archive's contents.
								if (Directory.Exists(temp)) ToolkitLib.FileToolkit.Delete(temp);

								try
								{
									plugin.InvokeMethod(type, "Decompress", doc, temp, null);
								}
								finally
								{
									doc.Dispose();
								}
							}

							docs.AddRange((new DirectoryLoadProvider(new string[] { temp }, capture)).Load());

							isDir = true;

							return true;
						}

						doc = (Document)plugin.CreateInstance(type, fileName);

						doc.ReadOnly = true;

						return true;
					}
			}

			return false;
		}
	}
}
