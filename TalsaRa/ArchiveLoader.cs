/*
 * Checks whether a path names an archive, and opens archives by extracting them with the first
 * Document plugin that has an ArchiveDoc type. The extracted folder is then handed to the
 * Directory loader. Extraction runs on a ThreadWorker in the "Open" pool, and the pool's start and
 * stop are reported through the PathLoader events. A remote URI is first downloaded to a temporary
 * file and then takes the local-path route.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.IO;
using ToolkitLib;
using DocOrg;

namespace TalsaRa
{
	class ArchiveLoader : PathLoader
	{
		/// <summary>
		/// Only the first plugin with an ArchiveDoc type is asked, because the loop breaks after
		/// it. So false means either that plugin rejects the format or no plugin has the type at
		/// all.
		/// </summary>
		public static bool IsArchive(string path)
		{
			Controller contr = Controller.GetController();
			foreach (Plugin plugin in contr.Plugins[typeof(Document).ToString()])
			{
				if (plugin.HasType("ArchiveDoc"))
				{
					if ((bool)plugin.InvokeMethod("ArchiveDoc", "IsSupportedFormat", null, path))
					{
                        return true;
                    }
                    break;
				}
			}
			return false;
		}

		/// <summary>
		/// Same check as the path overload, but it passes the URI's AbsolutePath, so only the path
		/// part and its extension are tested.
		/// </summary>
		public static bool IsArchive(Uri uri)
		{
			Controller contr = Controller.GetController();
			foreach (Plugin plugin in contr.Plugins[typeof(Document).ToString()])
			{
				if (plugin.HasType("ArchiveDoc"))
				{
					if ((bool)plugin.InvokeMethod("ArchiveDoc", "IsSupportedFormat", null, uri.AbsolutePath))
					{
                        return true;
                    }
                    break;
				}
			}
			return false;
		}

		public override void Load(string path)
		{
			ThreadWorkerPool pool = ThreadWorker.AddPool("Open");
			Controller contr = Controller.GetController();
			ThreadWorker worker = new ThreadWorker("Open");
			{
				worker.DoWork += (sender, e) =>
				{
					foreach (Plugin plugin in contr.Plugins[typeof(Document).ToString()])
					{
						if (plugin.HasType("ArchiveDoc"))
						{
							Document doc = (Document)plugin.CreateInstance("ArchiveDoc", path);

							doc.Load();
							// The archive is extracted into a temp-directory folder named after
							// the archive without its extension, so "book.chm" goes to
							// "<temp>\book".
							string tempDir = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(doc.Path));

							// Without a Decompress method, Result stays null, and the completion
							// handler only flushes memory.
							if (!plugin.HasMethod("ArchiveDoc", "Decompress"))
							{
								break;
							}
							// Any folder of that name is deleted first, so files from an earlier
							// extraction do not mix with the new ones.
							if (Directory.Exists(tempDir))
							{
								FileToolkit.Delete(tempDir);
							}

							try
							{
								plugin.InvokeMethod("ArchiveDoc", "Decompress", doc, new object[] { tempDir, null });
								e.Result = tempDir;
							}
							catch
							{
								// A null Result is what the completion handler checks to skip
								// loading.
								e.Result = null;
								e.Cancel = true;
							}

							doc.Dispose();
							break;
						}
					}
				}; worker.RunWorkerCompleted += (sender, e) =>
				{
					System.Windows.Forms.Application.DoEvents();
					if (e.Cancelled
						|| e.Result == null)
					{
						ToolkitLib.Toolkit.FlushMemory();
						return;
					}

					// The second argument is true only for a ".chm" archive, compared without
					// regard to case.
					contr.Loaders[ContentType.Directory].Load(e.Result as string, Path.GetExtension(path).Equals(".chm", StringComparison.InvariantCultureIgnoreCase));
					System.Windows.Forms.Application.DoEvents();
				}; worker.Argument = path;
				// PoolStart and PoolStop remove themselves after running, so BeginLoad and EndLoad
				// are raised once for this pool start.
				pool.Started += new EventHandler(PoolStart);
				pool.Stoped += new EventHandler(PoolStop);
				pool.Start();
			}	
		}
		public override void Load(Uri uri)
		{
			// A URI that points to an existing local file skips the download.
			if (File.Exists(uri.LocalPath))
			{
				Load(uri.LocalPath);
				return;
			}

            using (WebClient client = new WebClient())
            {
                // The temp name keeps the original extension so the archive check and the ".chm"
                // test still work; for example, host "h", hash 42 and a path ending ".zip" give
                // "h_42_temp.zip".
                string outPath = Path.Combine(Path.GetTempPath(), uri.Host + "_" + client.GetHashCode() + "_temp" + Path.GetExtension(uri.AbsolutePath));
                client.DownloadFileCompleted += (sender, e) =>
				{
					// On a download error or cancellation the user is told and nothing is loaded.
					if (e.Error != null
						|| e.Cancelled)
					{
						MessageBox.Show("Unable to load file", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					Load(outPath);
				}; client.DownloadFileAsync(uri, outPath);
            }
		}
	}
}
