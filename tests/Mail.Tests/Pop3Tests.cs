/*
 * Runs Pop3Provider against a mail server at ImapTests.Host on port 10110. Each test uses a fresh
 * user whose mailbox ImapTests.Imap fills, so no test sees another's messages. The tests cover
 * numbering, header and message downloads, deletion across a reconnect, login methods, and the
 * grouping of message numbers into batches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Library.Mail;
using Xunit;

namespace Mail.Tests
{
    public class Pop3Tests
    {
        private static Pop3Provider Pop3( string user )
        {
            var pop3 = new Pop3Provider();
            Assert.True( pop3.Connect( ImapTests.Host, 10110 ) );
            Assert.True( pop3.Login( user, "secret" ) );
            return pop3;
        }

        [Fact]
        public void FetchesAndDeletesMessages()
        {
            var user = Guid.NewGuid().ToString( "N" );
            ImapTests.Imap( user, "One", "Two", "Three" );
            var pop3 = Pop3( user );
            var uids = pop3.GetMessageUids();
            Assert.Equal( 3, uids.Length );
            // Message numbers start at 1, so the second uid is message 2.
            Assert.Equal( 2, pop3.GetMessageIndexFromUid( uids[ 1 ] ) );

            // The arguments are a first number and a count, so this covers messages 2 and 3.
            var headers = pop3.DownloadHeaders( 2, 2 );
            Assert.Equal( uids.Skip( 1 ), headers.Select( header => header.Uid ) );
            Assert.InRange( headers[ 0 ].Size, 80, 200 );
            Assert.Equal( new DateTime( 2026, 12, 1, 10, 0, 0 ), headers[ 0 ].DateReceived );
            var messages = pop3.DownloadEntireMessages( 1, 3 );
            Assert.Equal( new[] { "One", "Two", "Three" }, messages.Select( message => message.Subject ) );
            Assert.Equal( uids[ 2 ], messages[ 2 ].UidOnServer );
            Assert.Equal( headers[ 0 ].Size, messages[ 1 ].SizeOnServer );

            Assert.True( pop3.DeleteMessages( 1, 1 ) );
            Assert.True( pop3.Disconnect() );
            // The deletion shows only in a new session after Disconnect, as POP3 commits deletions
            // on QUIT.
            Assert.Equal( uids.Skip( 1 ), Pop3( user ).GetMessageUids() );
        }

        [Fact]
        public void LogsInOnlyWithOfferedMethodsAndTheRightPassword()
        {
            var pop3 = new Pop3Provider { ThrowExceptions = false };
            Assert.True( pop3.Connect( ImapTests.Host, 10110 ) );
            Assert.True( pop3.GetSupportedAuthMethods().HasFlag( AuthenticationMethods.Regular ) );
            // APOP is not expected to be offered, and with ThrowExceptions off the failure returns
            // false.
            Assert.False( pop3.Login( "ann", "secret", AuthenticationMethods.Apop ) );
            Assert.False( pop3.Login( "ann", "wrong", AuthenticationMethods.Regular ) );
            Assert.NotEmpty( pop3.GetErrorDescription() );
            Assert.True( pop3.Login( "ann", "secret", AuthenticationMethods.Regular ) );
        }

        [Fact]
        public void BatchesMessageNumbersIntoRuns()
        {
            var pop3 = new Pop3Provider();
            // Consecutive numbers become (start, count) runs of at most 2: 1 and 2 fill a run, 3
            // starts another, and the gap at 4 splits off (5,2).
            Assert.Equal( new[] { Tuple.Create( 1, 2 ), Tuple.Create( 3, 1 ), Tuple.Create( 5, 2 ) }, pop3.GetBatchUidSet( new[] { 1, 2, 3, 5, 6 }, 2 ) );

            var sizes = new Dictionary<int, long> { { 1, 10 }, { 2, 20 }, { 3, 100 }, { 4, 5 }, { 6, 5 } };
            var headers = sizes.ToDictionary( size => size.Key, size => new MailHeader( size.Key.ToString(), DateTime.MinValue, size.Value ) );
            // A batch closes when the next size would pass 50: 10 plus 20 is 30, adding 100 would
            // not fit so 3 stands alone, 4 cannot join it, and the missing 5 splits off 6.
            Assert.Equal( new[] { Tuple.Create( 1, 2 ), Tuple.Create( 3, 1 ), Tuple.Create( 4, 1 ), Tuple.Create( 6, 1 ) }, pop3.GetBatchDownloadSet( headers, 5, 50 ) );
        }
    }
}
