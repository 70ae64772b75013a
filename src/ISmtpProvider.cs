/*
 * Declares an SMTP sender whose host, port, SSL and TSL switches and credentials are settable;
 * TestSend returns a TestSendResult for a message.
 */
using MailBee;
using MailBee.Mime;
using MailBee.SmtpMail;

namespace PELDEBEX.Library.Mail
{
    public interface ISmtpProvider
    {
        string SmtpHost { get; set; }
        int SmtpPort { get; set; }
        bool SmtpSSL { get; set; }
        bool SmtpTSL { get; set; }
        string SmtpUsername { get; set; }
        string SmtpPassword { get; set; }

        void Send(MailMessage mailMessage);
        TestSendResult TestSend(MailMessage mailMessage);
    }
}
