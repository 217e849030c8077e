/*
 * Loads documents from a list of URIs and returns each one it could load. Local file URIs naming a
 * directory or file go to the directory or file providers. Other URIs are opened directly when
 * DrawDoc supports their format. Otherwise the Document plugins are searched, first by a pass that
 * may download the resource to a temporary file or unpack an archive into a temporary folder,
 * then, if that pass created no document, by a fallback that takes the first HtmlDoc type. A
 * failure for one URI is swallowed and the loop moves on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;

using DocOrg;
using DrawLib;
using ScanLib;
using ToolkitLib;

namespace TalsaRa
{
    /// <summary>
    /// Провайдер загрузки документов.
    /// </summary>
    internal class UriLoadProvider : LoadProvider
    {
        /// <summary>
        /// Получить/установить контейнер документов для загрузки.
        /// </summary>
        public Uri[] UriNames { get; set; }

        /// <summary>
        /// Конструктор провайдера загрузки документов.
        /// </summary>
        /// <param name="uriNames">Контейнер документов для загрузки.</param>
        public UriLoadProvider(Uri[] uriNames, HtmlCapture capture) 
            : base(capture)
        {
            UriNames = uriNames;
        }

        /// <summary>
        /// Загрузить контейнер документов.
        /// </summary>
        /// <returns>Загруженые кнотейнер документов.</returns>
        public override Document[] Load()
        {
            // Results from all URIs collect here; one URI can add several documents when it names
            // a directory or an archive.
            List<Document> docs = new List<Document>();
            foreach (Uri uri in UriNames)
            {
                try
                {
                    //Фалі
                    if (uri.IsFile)
                    {
                        // A file URI naming neither an existing directory nor an existing file
                        // falls through to the download path below.
                        if (Directory.Exists(uri.LocalPath))
                        {
                            docs.AddRange(new DirectoryLoadProvider(new string[] { uri.LocalPath }, HtmlCapture).Load());
                            continue;
                        }
                        else if (File.Exists(uri.LocalPath))
                        {
                            docs.AddRange(new FileLoadProvider(new string[] { uri.LocalPath }, HtmlCapture).Load());
                            continue;
                        }
                    }
                    //Інтернет
                    Document doc = null;
                    string tempName = null;
                    // One WebClient serves both plugin passes and is disposed once the document
                    // object is made; its hash code also goes into the temporary file name.
                    using (WebClient webClient = new WebClient())
                    {
                        // DrawDoc formats skip the plugin lookup and are built straight from the
                        // URI.
                        if (DrawDoc.IsSupportedFormat(uri.OriginalString))
                        {
                            doc = new DrawDoc(uri);
                        }
                        else
                        {
                            bool second = false;
                            bool isDir = false;
                            Controller contr = Controller.GetController();
                            // Plugins are looked up by the full type name of Document.
                            foreach (Plugin plugin in contr.Plugins[typeof(Document).ToString()])
                            {
                                // Stops at the first plugin that reports a created document;
                                // second records that a document was created, and isDir records
                                // that an archive was unpacked and its contents already added to
                                // docs.
                                if (FindPlugin(plugin, docs, webClient, uri, HtmlCapture, ref doc, ref tempName, ref second, ref isDir))
                                    break;
                            }
                            // The archive's contents are already in docs, so there is no single
                            // document to convert.
                            if (isDir)
                                continue;
                            // Only when the first pass created nothing does the fallback look for
                            // an HtmlDoc type.
                            if (!second)
                            {
                                foreach (Plugin plugin in contr.Plugins[typeof(Document).ToString()])
                                {
                                    if (FindPlugin(plugin, uri, ref doc))
                                        break;
                                }                             
                            }
                        }
                    }
                    // doc can still be null here when no plugin matched; only a non-null converted
                    // result is added.
                    doc = DocConverter.Convert(doc, HtmlCapture);
                    if (doc != null)
                    {
                        // Clears the source path and URI, including any temporary download path,
                        // and sets the owner from the controller.
                        doc.Path = null;
                        doc.Uri = null;
                        doc.Owner = Controller.GetController().Owner;
                        docs.Add(doc);
                    }
                    // Deletes the temporary download; tempName is null unless a plugin downloaded
                    // a file, and any failure here is ignored.
                    try
                    {
                        File.Delete(tempName);
                    }
                    catch { }
               }
                catch { }
            }
            return docs.ToArray();
        }

        /// <summary>
        /// Scans one plugin's types for one whose IsSupportedFormat accepts the URI and, if it has
        /// an IsInstalled property, reports itself installed; PdfSharpDoc, InfoPathDoc and types
        /// without IsSupportedFormat are skipped. ImageDoc and HtmlDoc are built from the URI
        /// itself, and any other type gets the resource downloaded to a temporary file first.
        /// Returns true once a document was created.
        /// </summary>
        private static bool FindPlugin(Plugin plugin, List<Document> docs, WebClient webClient, Uri uri, HtmlCapture capture, ref Document doc, ref string outPath, ref bool check, ref bool isDir)
        {
            foreach (string type in plugin.GetTypes(false))
            {
                if (type == "PdfSharpDoc")
                    continue;
                if (type == "InfoPathDoc")
                    continue;
                if (!plugin.HasMethod(type, "IsSupportedFormat"))
                    continue;
                bool hasInstalled = plugin.HasProperty(type, "IsInstalled");
                if ((bool)plugin.InvokeMethod(type, "IsSupportedFormat", null, new object[] { uri.OriginalString }))
                {
                    if (!hasInstalled || (bool)plugin.InvokeProperty(type, "IsInstalled", null, null))
                    {
                        if (type == "ImageDoc" || type == "HtmlDoc")
                        {
                            doc = plugin.CreateInstance(type, new object[] { uri }) as Document;
                            check = true;
                        }
                        else
                        {
                            // Example: host h, hash 42 and a path ending in .zip give
                            // h_42_temp.zip in the system temp folder.
                            outPath = Path.Combine(Path.GetTempPath(), uri.Host + "_" + webClient.GetHashCode() + "_temp" + Path.GetExtension(uri.AbsolutePath));
                            webClient.DownloadFile(uri, outPath);
                            // An archive is loaded and unpacked into a temp folder named after the
                            // document path, and that folder is then loaded as a directory; the
                            // method then leaves the loop and returns false with isDir set.
                            if (type == "ArchiveDoc")
                            {
                                doc = (Document)plugin.CreateInstance(type, new object[] { outPath });
                                doc.Load();
                                string tempDir = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(doc.Path));
                                if (plugin.HasMethod(type, "Decompress"))
                                {
                                    // Any folder left under the same name is deleted first, so
                                    // only this archive's contents are loaded from it.
                                    if (Directory.Exists(tempDir))
                                        FileToolkit.Delete(tempDir);
                                    // The archive document is disposed right after decompression.
                                    using (doc)
                                    {
                                        plugin.InvokeMethod(type, "Decompress", doc, new object[] { tempDir, null });
                                    }
                                }
                                // Runs even when the plugin has no Decompress method, loading
                                // whatever tempDir already holds.
                                docs.AddRange(new DirectoryLoadProvider(new string[] { tempDir }, capture).Load());
                                isDir = true;
                                break;
                            }
                            doc = (Document)plugin.CreateInstance(type, new object[] { outPath });
                            check = true;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fallback: builds this plugin's first HtmlDoc type from the URI, with no format or
        /// install check.
        /// </summary>
        private static bool FindPlugin(Plugin plugin, Uri uri, ref Document doc)
        {
            foreach (string type in plugin.GetTypes(false))
            {
                if (type == "HtmlDoc")
                {
                    doc = plugin.CreateInstance(type, new object[] { uri }) as Document;
                    return true;
                }
            }
            return false;
        }
    }
}
