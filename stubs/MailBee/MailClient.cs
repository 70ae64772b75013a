// Stand-in for the MailBee.NET component, which no registry here serves: what its IMAP, POP3 and
// SMTP clients share, handing on to MailKit.
using System;
using MailBee.Security;
using MailKit;
using MailKit.Security;

namespace MailBee
{
    /// <summary>
    /// A session with a mail server: its settings, connecting, logging in and error handling
    /// </summary>
    public abstract class MailClient<T> : IDisposable where T : MailService, new()
    {
        private static readonly SecureSocketOptions[] SocketOptions =
            { SecureSocketOptions.None, SecureSocketOptions.SslOnConnect, SecureSocketOptions.StartTls, SecureSocketOptions.StartTlsWhenAvailable };

        private string errorDescription;

        /// <summary>
        /// A failed call throws; otherwise it returns false or null
        /// </summary>
        public bool ThrowExceptions { get; set; } = true;

        /// <summary>
        /// When TLS starts
        /// </summary>
        public SslStartupMode SslMode { get; set; }

        /// <summary>
        /// Raised when a call fails
        /// </summary>
        public event EventHandler<ErrorEventArgs> ErrorOccurred;

        internal T Client { get; } = new T();

        /// <summary>
        /// Connects to the server
        /// </summary>
        public bool Connect( string serverName, int port )
        {
            return this.Run( () => this.Client.Connect( serverName, port, SocketOptions[ (int) this.SslMode ] ) );
        }

        /// <summary>
        /// Logs in with what the server offers
        /// </summary>
        public bool Login( string username, string password )
        {
            return this.Run( () => this.Client.Authenticate( username, password ) );
        }

        /// <summary>
        /// Ends the session politely
        /// </summary>
        public bool Disconnect()
        {
            return this.Run( () => this.Client.Disconnect( true ) );
        }

        /// <summary>
        /// Why the last failed call failed
        /// </summary>
        public string GetErrorDescription()
        {
            return this.errorDescription;
        }

        /// <summary>
        /// Releases the connection
        /// </summary>
        public void Dispose()
        {
            this.Client.Dispose();
        }

        internal bool Run( Action action )
        {
            return this.Run( () =>
            {
                action();
                return true;
            } );
        }

        internal TResult Run<TResult>( Func<TResult> call )
        {
            try
            {
                return call();
            }
            catch ( Exception e )
            {
                this.errorDescription = e.Message;
                this.ErrorOccurred?.Invoke( this, new ErrorEventArgs( e ) );
                if ( this.ThrowExceptions )
                {
                    throw;
                }

                return default( TResult );
            }
        }
    }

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
