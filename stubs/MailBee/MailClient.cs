// Stand-in for the MailBee.NET component, which no registry here serves: what its IMAP, POP3 and
// SMTP clients share, handing on to MailKit.
using System;
using MailBee.Security;
using MailKit;
using MailKit.Security;

namespace MailBee
{
    public abstract class MailClient : IDisposable
    {
        private static readonly SecureSocketOptions[] SocketOptions =
            { SecureSocketOptions.None, SecureSocketOptions.SslOnConnect, SecureSocketOptions.StartTls, SecureSocketOptions.StartTlsWhenAvailable };

        private string errorDescription;

        public bool ThrowExceptions { get; set; } = true;

        public SslStartupMode SslMode { get; set; }

        public event EventHandler<ErrorEventArgs> ErrorOccurred;

        internal MailClient( MailService service )
        {
            this.Service = service;
        }

        internal MailService Service { get; }

        public bool Connect( string serverName, int port )
        {
            return this.Run( () => this.Service.Connect( serverName, port, SocketOptions[ (int) this.SslMode ] ) );
        }

        public bool Login( string username, string password )
        {
            return this.Run( () => this.Service.Authenticate( username, password ) );
        }

        public bool Disconnect()
        {
            return this.Run( () => this.Service.Disconnect( true ) );
        }

        public string GetErrorDescription()
        {
            return this.errorDescription;
        }

        public void Dispose()
        {
            this.Service.Dispose();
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
                this.ErrorOccurred?.Invoke( this, new ErrorEventArgs() );
                if ( this.ThrowExceptions )
                {
                    throw;
                }

                return default( TResult );
            }
        }
    }

    public class ErrorEventArgs : EventArgs
    {
    }
}

namespace MailBee.Security
{
    public enum SslStartupMode
    {
        Manual,
        OnConnect,
        UseStartTls,
        UseStartTlsIfSupported
    }
}
