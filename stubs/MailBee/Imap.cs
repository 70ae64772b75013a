// Stand-in for the MailBee.NET component, which no registry here serves: its IMAP client, handing
// on to MailKit.
using System;

namespace MailBee.ImapMail
{
    /// <summary>
    /// A message's envelope
    /// </summary>
    public class Envelope
    {
        /// <summary>
        /// UID
        /// </summary>
        public long Uid { get; set; }

        /// <summary>
        /// The Date: header, MinValue when absent
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// INTERNALDATE, MinValue when absent
        /// </summary>
        public DateTime DateReceived { get; set; }

        /// <summary>
        /// RFC822.SIZE
        /// </summary>
        public long Size { get; set; }
    }

    /// <summary>
    /// A message status the server sent
    /// </summary>
    public class ImapMessageStatusEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A server status the server sent
    /// </summary>
    public class ImapServerStatusEventArgs : EventArgs
    {
    }
}
