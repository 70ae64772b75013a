/*
 * Declares one lookup: the sender's address from an email file.
 */
using MailBee.Mime;

namespace PELDEBEX.Library.Mail
{
    public interface IMailMessageUtils
    {
        string GetFromEmailAddress(string emailFile);
    }
}
