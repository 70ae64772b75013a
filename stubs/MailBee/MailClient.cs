// Stand-in for the MailBee.NET component, which no registry here serves: what its IMAP, POP3 and
// SMTP clients share, handing on to MailKit.
using System;

namespace MailBee
{
    /// <summary>
    /// The error a client met
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments
        /// </summary>
        public ErrorEventArgs( Exception reason )
        {
            this.Reason = reason;
        }

        /// <summary>
        /// The exception
        /// </summary>
        public Exception Reason { get; }
    }
}

namespace MailBee.Security
{
    /// <summary>
    /// When TLS starts
    /// </summary>
    public enum SslStartupMode
    {
        Manual,
        OnConnect,
        UseStartTls,
        UseStartTlsIfSupported
    }
}
