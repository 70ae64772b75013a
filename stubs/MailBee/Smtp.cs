// Stand-in for the MailBee.NET component, which no registry here serves: its SMTP client, handing
// on to MailKit.
using System.Linq;
using MailBee.Mime;
using MailKit.Net.Smtp;

namespace MailBee.SmtpMail
{
    public enum TestSendResult
    {
        OK,
        NoRecipients,
        SenderRejected,
        RecipientRejected
    }

    public class Smtp : MailClient
    {
        public Smtp() : base( new Session() )
        {
        }

        private Session Client
        {
            get { return (Session) this.Service; }
        }

        public bool Send( MailMessage message )
        {
            return this.Run( () => { this.Client.Send( message.Mime ); } );
        }

        public TestSendResult TestSend( MailMessage message )
        {
            return this.Run( () =>
            {
                var recipients = message.Mime.GetRecipients( true );
                if ( recipients.Count == 0 )
                {
                    return TestSendResult.NoRecipients;
                }

                var result = !this.Client.Accepts( "MAIL FROM:<" + message.From.Email + ">" ) ? TestSendResult.SenderRejected
                             : recipients.All( recipient => this.Client.Accepts( "RCPT TO:<" + recipient.Address + ">" ) ) ? TestSendResult.OK
                             : TestSendResult.RecipientRejected;
                this.Client.Accepts( "RSET" );
                return result;
            } );
        }

        private class Session : SmtpClient
        {
            public bool Accepts( string command )
            {
                return (int) this.SendCommand( command ).StatusCode < 400;
            }
        }
    }
}
