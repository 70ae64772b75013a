using System;
using System.Collections.Generic;
using System.Linq;
using MailBee.Pop3Mail;

namespace PELDEBEX.Library.Mail
{
    /// <summary>
    /// POP3 provider on MailBee's POP3 client; messages are numbered from 1
    /// </summary>
    public class Pop3Provider : MailProvider<Pop3>, IPop3Provider
    {
        /// <summary>
        /// The login methods the connected server offers
        /// </summary>
        public AuthenticationMethods GetSupportedAuthMethods()
        {
            return (AuthenticationMethods) this.Client.GetSupportedAuthMethods();
        }

        /// <summary>
        /// Logs in with only the methods named; fails when the server offers none of them
        /// </summary>
        public bool Login( string username, string password, AuthenticationMethods authMethods )
        {
            return this.Client.Login( username, password, (MailBee.AuthenticationMethods) authMethods );
        }

        /// <summary>
        /// The UIDs in message number order
        /// </summary>
        public string[] GetMessageUids()
        {
            return this.Client.GetMessageUids();
        }

        /// <summary>
        /// The message number of a UID, 0 when there is none
        /// </summary>
        public int GetMessageIndexFromUid( string uid )
        {
            return Array.IndexOf( this.GetMessageUids(), uid ) + 1;
        }

        /// <summary>
        /// The message numbers as (start, count) runs of consecutive numbers, each at most maxcount long
        /// </summary>
        public IList<Tuple<int, int>> GetBatchUidSet( IList<int> list, int maxcount )
        {
            return Runs( Batch( list, maxcount, long.MaxValue, index => 0, ( last, index ) => index == last + 1 ) );
        }

        /// <summary>
        /// (start, count) runs of consecutive message numbers, with at most maxcount messages whose sizes add
        /// up to at most maxSize; a larger message is a run of its own
        /// </summary>
        public IList<Tuple<int, int>> GetBatchDownloadSet( IDictionary<int, MailHeader> list, int maxcount, long maxSize )
        {
            return Runs( Batch( list.Keys.OrderBy( index => index ), maxcount, maxSize, index => list[ index ].Size, ( last, index ) => index == last + 1 ) );
        }

        /// <summary>
        /// The headers of count messages from startIndex on
        /// </summary>
        public IList<MailHeader> DownloadHeaders( int startIndex, int count )
        {
            return this.Client.DownloadMessages( startIndex, count, true )?.Select( message => new MailHeader( new MailMessage( message ) ) ).ToList();
        }

        /// <summary>
        /// Count messages from startIndex on
        /// </summary>
        public IList<IMailMessage> DownloadEntireMessages( int startIndex, int count )
        {
            return this.Client.DownloadMessages( startIndex, count, false )?.Select( message => (IMailMessage) new MailMessage( message ) ).ToList();
        }

        /// <summary>
        /// Marks count messages from startIndex on deleted; Disconnect commits it
        /// </summary>
        public bool DeleteMessages( int startIndex, int count )
        {
            return this.Client.DeleteMessages( startIndex, count );
        }

        private static IList<Tuple<int, int>> Runs( IList<IList<int>> batches )
        {
            return batches.Select( batch => Tuple.Create( batch[ 0 ], batch.Count ) ).ToList();
        }
    }
}
