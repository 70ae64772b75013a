using System;
using System.Collections.Generic;
using MailBee;

namespace PELDEBEX.Library.Mail
{
    /// <summary>
    /// What the IMAP and POP3 providers share: their MailBee client, its settings, session and errors
    /// </summary>
    public abstract class MailProvider<TClient> where TClient : MailClient, new()
    {
        /// <summary>
        /// Creates the provider with a fresh client
        /// </summary>
        protected MailProvider()
        {
            this.New();
        }

        /// <summary>
        /// Raised when a call fails
        /// </summary>
        public event EventHandler<ErrorEventArgs> ErrorOccurred;

        /// <summary>
        /// The client is disposed
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// A failed call throws; otherwise it returns false or null
        /// </summary>
        public bool ThrowExceptions
        {
            get { return this.Client.ThrowExceptions; }
            set { this.Client.ThrowExceptions = value; }
        }

        /// <summary>
        /// When TLS starts
        /// </summary>
        public SslStartupMode SslMode
        {
            get { return (SslStartupMode) this.Client.SslMode; }
            set { this.Client.SslMode = (MailBee.Security.SslStartupMode) value; }
        }

        /// <summary>
        /// The MailBee client
        /// </summary>
        protected TClient Client { get; private set; }

        /// <summary>
        /// Makes a fresh client and passes its events on
        /// </summary>
        public virtual void New()
        {
            this.Client = new TClient();
            this.Client.ErrorOccurred += ( sender, e ) => this.ErrorOccurred?.Invoke( this, e );
            this.IsDisposed = false;
        }

        /// <summary>
        /// Disposes the client
        /// </summary>
        public void Dispose()
        {
            this.Client.Dispose();
            this.IsDisposed = true;
        }

        /// <summary>
        /// Connects to the server
        /// </summary>
        public bool Connect( string serverName, int serverPort )
        {
            return this.Client.Connect( serverName, serverPort );
        }

        /// <summary>
        /// Logs in with what the server offers
        /// </summary>
        public bool Login( string username, string password )
        {
            return this.Client.Login( username, password );
        }

        /// <summary>
        /// Ends the session
        /// </summary>
        public bool Disconnect()
        {
            return this.Client.Disconnect();
        }

        /// <summary>
        /// Why the last failed call failed
        /// </summary>
        public string GetErrorDescription()
        {
            return this.Client.GetErrorDescription();
        }

        /// <summary>
        /// Items in order, in batches of at most maxcount and maxSize, a larger item alone; follows tells
        /// whether an item may come after the batch's last
        /// </summary>
        internal static IList<IList<T>> Batch<T>( IEnumerable<T> items, int maxcount, long maxSize, Func<T, long> size, Func<T, T, bool> follows )
        {
            var batches = new List<IList<T>>();
            IList<T> batch = null;
            long batchSize = 0;
            foreach ( var item in items )
            {
                if ( batch == null || batch.Count == maxcount || batchSize + size( item ) > maxSize || !follows( batch[ batch.Count - 1 ], item ) )
                {
                    batches.Add( batch = new List<T>() );
                    batchSize = 0;
                }

                batch.Add( item );
                batchSize += size( item );
            }

            return batches;
        }
    }
}
