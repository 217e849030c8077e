namespace TalsaRa
{
    /// <summary>
    /// A file offered to be sent with an error report.
    /// </summary>
    public sealed class FileReport
    {
        /// <summary>
        /// What the file holds.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Full path of the file.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Kind of the file, as shown to the user.
        /// </summary>
        public string Type { get; set; }
    }
}
