namespace PELDEBEX.Common.Item
{
    /// <summary>
    /// A folder on an IMAP server
    /// </summary>
    public class ImapMailFolder
    {
        /// <summary>
        /// The folder's name, the last part of its path
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The folder's full name on the server
        /// </summary>
        public string FullPath { get; set; }
    }
}
