/*
 * Sends through SmtpProvider to a netDumbster SimpleSmtpServer on a local port. TestSend reports
 * NoRecipients until a To address is added and delivers nothing, while Send delivers one message
 * with both recipients in order.
 */
using System.Linq;
using netDumbster.smtp;
using PELDEBEX.Library.Mail;
using Xunit;

namespace Mail.Tests
{
    public class SmtpTests
    {
        [Fact]
        public void SendsAndTestsAMessage()
        {
            using ( var server = SimpleSmtpServer.Start() )
            {
                var smtp = new SmtpProvider { SmtpHost = "127.0.0.1", SmtpPort = server.Configuration.Port };
                var message = new MailMessage { Subject = "Plans" };
                message.AddFrom( "ann@example.com" );
                Assert.Equal( MailBee.SmtpMail.TestSendResult.NoRecipients, smtp.TestSend( message ) );
                message.AddTo( "bob@example.com" );
                message.AddTo( "cy@example.com" );

                Assert.Equal( MailBee.SmtpMail.TestSendResult.OK, smtp.TestSend( message ) );
                // TestSend has left the server without any received mail.
                Assert.Equal( 0, server.ReceivedEmailCount );
                smtp.Send( message );
                Assert.Equal( "Plans", server.ReceivedEmail.Single().Subject );
                Assert.Equal( new[] { "bob@example.com", "cy@example.com" }, server.ReceivedEmail[ 0 ].ToAddresses.Select( to => to.Address ) );
            }
        }
    }
}
