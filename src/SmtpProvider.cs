using System;
using MailBee.SmtpMail;

namespace PELDEBEX.Library.Mail
{
    /// <summary>
    /// SMTP provider on MailBee's SMTP client; each call has a session of its own
    /// </summary>
    public class SmtpProvider : ISmtpProvider
    {
        /// <summary>
        /// Server name
        /// </summary>
        public string SmtpHost { get; set; }

        /// <summary>
        /// Server port
        /// </summary>
        public int SmtpPort { get; set; }

        /// <summary>
        /// TLS on connect
        /// </summary>
        public bool SmtpSSL { get; set; }

        /// <summary>
        /// STARTTLS
        /// </summary>
        public bool SmtpTSL { get; set; }

        /// <summary>
        /// Logs in when set
        /// </summary>
        public string SmtpUsername { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        public string SmtpPassword { get; set; }

        /// <summary>
        /// Sends the message from its From address to its To addresses
        /// </summary>
        public void Send( MailMessage mailMessage )
        {
            this.Session( smtp => smtp.Send( mailMessage.MailBeeMessage ) );
        }

        /// <summary>
        /// Whether the server would take the message, without sending it
        /// </summary>
        public TestSendResult TestSend( MailMessage mailMessage )
        {
            return this.Session( smtp => smtp.TestSend( mailMessage.MailBeeMessage ) );
        }

        private T Session<T>( Func<Smtp, T> call )
        {
            using ( var smtp = new Smtp() )
            {
                smtp.SslMode = (MailBee.Security.SslStartupMode) ( this.SmtpSSL ? SslStartupMode.OnConnect : this.SmtpTSL ? SslStartupMode.UseStartTls : SslStartupMode.Manual );
                smtp.Connect( this.SmtpHost, this.SmtpPort );
                if ( !string.IsNullOrEmpty( this.SmtpUsername ) )
                {
                    smtp.Login( this.SmtpUsername, this.SmtpPassword );
                }

                var result = call( smtp );
                smtp.Disconnect();
                return result;
            }
        }
    }
}
