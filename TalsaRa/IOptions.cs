namespace TalsaRa
{
    /// <summary>
    /// A group of options kept in the application configuration.
    /// </summary>
    public interface IOptions
    {
        /// <summary>
        /// Creates a copy of the options.
        /// </summary>
        IOptions Clone();

        /// <summary>
        /// Saves the options to the application configuration.
        /// </summary>
        void Save();
    }
}
