namespace PELDEBEX.Library.Mail
{
    public class MailMessageUtils : IMailMessageUtils
    {
        public string GetFromEmailAddress( string emailFile )
        {
            // Only the header is parsed, which is enough for From and avoids reading the body.
            using var mailMessage = new global::MailBee.Mime.MailMessage { Parser = { ParseHeaderOnly = true } };

            mailMessage.LoadMessage( emailFile );

            return mailMessage.From.Email;
        }
    }
}
