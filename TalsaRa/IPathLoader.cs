/*
 * Declares a loader with BeginLoad and EndLoad events and Load overloads for no argument or for
 * one or several paths or URIs, with selectOrder and oneDoc flags and a name for the single
 * document.
 */
using System;

namespace TalsaRa
{
    /// <summary>
    /// Opens documents from paths or addresses in the background.
    /// </summary>
    public interface IPathLoader
    {
        event EventHandler BeginLoad;
        event EventHandler EndLoad;

        void Load();
        void Load(string path);
        void Load(Uri uri);
        void Load(string[] pathes);
        void Load(Uri[] uris);
        void Load(string path, bool oneDoc);
        void Load(Uri uri, bool oneDoc);
        void Load(string[] pathes, bool selectOrder, bool oneDoc, string oneDocName);
        void Load(Uri[] uris, bool selectOrder, bool oneDoc, string oneDocName);
    }
}
