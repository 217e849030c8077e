using System;
namespace DocOrg
{
    /// <summary>
    /// Defines an interface that a document must implement.
    /// </summary>
    public interface IDocument : System.ComponentModel.IComponent, IDisposable
    {
        /// <summary>
        /// Gets a <see cref="String" /> that holds a file path.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Restores a document to a state on the information form a file and returns true if the document has been loaded successfully, false otherwise.
        /// </summary>
        /// <returns>True if the document has been loaded successfully, false otherwise.</returns>
        bool Load();

        /// <summary>
        /// Restores a document to a state on the information form a file and returns true if the document has been loaded successfully, false otherwise.
        /// </summary>
        /// <param name="password">Represents a password required to read from a file.</param>
        /// <returns>True if the document has been loaded successfully, false otherwise.</returns>
        bool Load(string password);

        /// <summary>
        /// Activates a document.
        /// </summary>
        void Activate();

        /// <summary>
        /// Deactivates a document.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Saves a document's content to a file to a specific <see cref="System.String" />.
        /// </summary>
        void Save();

        /// <summary>
        /// Saves a document's content to a file to a specific <see cref="String" />.
        /// </summary>
        /// <param name="path">Represents a path to a file.</param>
        void Save(string path);

        /// <summary>
        /// Restores a document's state to its last action.
        /// </summary>
        void Undo();

        /// <summary>
        /// Restores a document's state to its pre-last action.
        /// </summary>
        void Redo();
    }
}
