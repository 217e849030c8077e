/*
 * Opens every supported document found in a folder. A background worker gathers the filter strings
 * of the document plugins and lists the matching files under the given path. When it completes, it
 * hands that list to the files loader. The pool is started last, after the handlers and the
 * argument are set, so the work runs asynchronously and Load returns before any file is opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using DocOrg;
using DrawLib;
using ToolkitLib;

namespace TalsaRa
{
    internal class DirectoryLoader: PathLoader
    {
        #region functions

        public override void Load(string path)
        {
            // Delegates with oneDoc set to false.
            Load(path, false);
        }

        public override void Load(string path, bool oneDoc)
        {
            var pool = ThreadWorker.AddPool("Open");
            var contr = Controller.GetController();

            var openWorker = new ThreadWorker("Open");

            // Runs off the UI thread. It builds a semicolon-joined filter from
            // DrawDoc.FilterString plus each plugin type's FilterString, skipping the PdfSharpDoc
            // and InfoPathDoc types. For example, with a draw filter "d" and plugin filters "a"
            // and "b", the string grows to "d;a;b;" and the trailing semicolon is then removed.
            openWorker.DoWork += ((sender1, e1) =>
                {
                    var types = new List<string>();

                    foreach (Plugin plugin in contr.Plugins[typeof (Document).ToString()])
                        foreach (string type in plugin.GetTypes(false))
                            if (type != "PdfSharpDoc" && type != "InfoPathDoc")
                                if (plugin.HasProperty(type, "FilterString"))
                                    types.Add((string) plugin.InvokeProperty(type, "FilterString", null, null));

                    string filterString = String.Empty;
                    filterString += DrawDoc.FilterString + ";";
                    foreach (var fs in types)
                        filterString += fs + ";";
                    filterString = filterString.Remove(filterString.Length - 1, 1);

                    e1.Result = FileToolkit.GetFiles(e1.Argument as string, filterString);
                });

            // If no files matched, nothing is loaded. Otherwise the files loader gets them with
            // the configured open order, the oneDoc flag and the folder's own name, which is the
            // last segment of the path.
            openWorker.RunWorkerCompleted += ((sender1, e1) =>
                {
                    System.Windows.Forms.Application.DoEvents();

                    var wp = e1.Result as string[];

                    if (wp.Length == 0)
                        return;

                    contr.Loaders[ContentType.Files].Load(wp, contr.Options.GeneralOptions.OpenSelectOrder,
                                                          oneDoc, new DirectoryInfo(path).Name);

                    System.Windows.Forms.Application.DoEvents();
                });

            // The path reaches the DoWork handler as e1.Argument.
            openWorker.Argument = path;

            pool.Started += PoolStart;
            pool.Stoped += PoolStop;

            pool.Start();
        }

        #endregion
    }
}
