/*
 * Declares the message abstraction: sender, recipients, subject, body, charset, headers, date,
 * server UID and size, attached messages, saving to a file and loading body text from a file, plus
 * the plain or HTML choice for that body.
 */
using MailBee.Mime;

namespace PELDEBEX.Library.Mail
{
    public enum MessageBodyType
    {
        Plain,
        Html
    }

    public interface IMailMessage
    {
        #region must implement

        string From { get; }
        string FromEmail { get; }
        string BodyPlainText { get; set; }
        string Subject { get; set; }
        string Charset { get; }
        string MessageId { get; set; }

        #endregion

        System.DateTime Date { get; set; }

        object UidOnServer { get; }
        long SizeOnServer { get; }
        void AddFrom(string emailAddress, string fullName = null);
        void AddTo(string emailAddress, string fullName = null);
        MailMessage GetAttachedMessage(int index = 0);
        /// <summary>
        /// By default a header with the same key is replaced.
        /// </summary>
        void AddHeader(string key, string value, bool overwrite = true);
        string GetHeader(string key);

        bool Save(string filename);
        /// <summary>
        /// Without a type argument, the file's text is loaded as an HTML body.
        /// </summary>
        void LoadBodyText(string htmlFilename, MessageBodyType messageBodyType = MessageBodyType.Html);
    }
}
