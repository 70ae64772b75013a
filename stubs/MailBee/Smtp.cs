// Stand-in for the MailBee.NET component, which no registry here serves: its SMTP client, handing
// on to MailKit.
namespace MailBee.SmtpMail
{
    /// <summary>
    /// What TestSend found
    /// </summary>
    public enum TestSendResult
    {
        OK,
        NoRecipients,
        SenderRejected,
        RecipientRejected
    }
}
