/*
 * Integration tests that run ImapProvider against a local IMAP server on port 10143. Most tests
 * take a GUID as a fresh user name, so no two tests share a mailbox. Imap() returns a provider
 * that is connected and logged in, after appending one message per subject to INBOX; the tests
 * then select the folder themselves. The tests cover fetching and deleting by UID, listing folders
 * with their full paths, IDLE reporting a new message, errors without exceptions, and batching by
 * count and size, which needs no server.
 */
using System;
using System.Linq;
using System.Threading;
using MailKit.Net.Imap;
using PELDEBEX.Library.Mail;
using Xunit;

namespace Mail.Tests
{
    /// <summary>
    /// Against the dovecot that tests/mailserver starts; each test takes its own user
    /// </summary>
    public class ImapTests
    {
        internal const string Host = "127.0.0.1";

        /// <summary>
        /// Logged in as user, after uploading these subjects to its INBOX
        /// </summary>
        internal static ImapProvider Imap( string user, params string[] subjects )
        {
            var imap = new ImapProvider();
            Assert.True( imap.Connect( Host, 10143 ) );
            Assert.True( imap.Login( user, "secret" ) );
            foreach ( var subject in subjects )
            {
                // The Date header is the same for every upload, so the DateReceived check in
                // FetchesAndDeletesMessages passes only if that value follows the upload time
                // rather than this header.
                imap.UploadMessage( "INBOX", MessageTests.Eml( "From: ann@example.com|Date: Tue, 1 Dec 2026 10:00:00 +0000|Subject: " + subject ) );
            }

            return imap;
        }

        [Fact]
        public void FetchesAndDeletesMessages()
        {
            var imap = Imap( Guid.NewGuid().ToString( "N" ), "One", "Two" );
            Assert.True( imap.SelectFolder( "INBOX" ) );
            var uids = imap.Search();
            Assert.Equal( 2, uids.Count );
            // The one set built from the Search result drives both the header download and the
            // full download, so their results can be compared item by item.
            var set = imap.GetMessageIndexSet( uids );

            var headers = imap.DownloadMailHeaders( set );
            // Headers come back in Search order, with the UIDs as strings.
            Assert.Equal( uids.Select( uid => uid.ToString() ), headers.Select( header => header.Uid ) );
            // The range is loose on purpose: the server's byte count includes more than the three
            // header lines uploaded.
            Assert.All( headers, header => Assert.InRange( header.Size, 80, 200 ) );
            Assert.All( headers, header => Assert.InRange( header.DateReceived, DateTime.UtcNow.AddMinutes( -1 ), DateTime.UtcNow.AddMinutes( 1 ) ) );
            var messages = imap.DownloadEntireMessages( set );
            Assert.Equal( new[] { "One", "Two" }, messages.Select( message => message.Subject ) );
            Assert.Equal( uids[ 1 ], messages[ 1 ].UidOnServer );
            Assert.Equal( headers[ 1 ].Size, messages[ 1 ].SizeOnServer );

            // Deleting only flags the first message. It leaves Search's results only after
            // CloseFolder and a fresh SelectFolder, which the assertion on the next Search checks.
            Assert.True( imap.DeleteMessages( imap.GetMessageIndexSet( new[] { uids[ 0 ] } ) ) );
            Assert.True( imap.CloseFolder() );
            Assert.True( imap.SelectFolder( "INBOX" ) );
            Assert.Equal( new[] { uids[ 1 ] }, imap.Search() );
            Assert.True( imap.Disconnect() );
        }

        [Fact]
        public void ListsFoldersAndTheirFullPaths()
        {
            var user = Guid.NewGuid().ToString( "N" );
            // The folders are made with MailKit directly under the first personal namespace:
            // Archive is created to hold only subfolders (false), and Old to hold messages (true).
            using ( var client = new ImapClient() )
            {
                client.Connect( Host, 10143 );
                client.Authenticate( user, "secret" );
                client.GetFolder( client.PersonalNamespaces[ 0 ] ).Create( "Archive", false ).Create( "Old", true );
            }

            var imap = Imap( user );
            // "Archive.Old" expects the server to use '.' to separate hierarchy levels.
            Assert.Contains( imap.LoadAllFolders(), folder => folder.Name == "Old" && folder.FullPath == "Archive.Old" );
            Assert.Equal( "Archive.Old", imap.GetFolderFullPath( "Old" ) );
            // A name that matches no folder gives null.
            Assert.Null( imap.GetFolderFullPath( "None" ) );
        }

        [Fact]
        public void IdleRaisesMessageStatusOnANewMessage()
        {
            var user = Guid.NewGuid().ToString( "N" );
            var imap = Imap( user, "One" );
            Assert.True( imap.IsIdleSupported );
            Assert.True( imap.SelectFolder( "INBOX" ) );
            var status = new ManualResetEventSlim();
            imap.MessageStatus += ( sender, e ) => status.Set();

            imap.BeginIdle( null, null );
            Assert.True( imap.IsIdle );
            // A second connection as the same user appends a message. The selected folder's
            // message count changes during IDLE, and that raises MessageStatus, which the wait
            // picks up within 20 seconds.
            Imap( user, "Two" );
            Assert.True( status.Wait( TimeSpan.FromSeconds( 20 ) ) );
            // StopIdle only cancels; EndIdle waits for the IDLE task to finish, after which IsIdle
            // is false.
            imap.StopIdle();
            Assert.True( imap.EndIdle() );
            Assert.False( imap.IsIdle );
        }

        [Fact]
        public void AWrongPasswordFailsWithADescription()
        {
            // With ThrowExceptions off, the failed login returns false instead of throwing, and
            // ErrorOccurred is still raised.
            var imap = new ImapProvider { ThrowExceptions = false };
            var errors = 0;
            imap.ErrorOccurred += ( sender, e ) => errors++;
            Assert.True( imap.Connect( Host, 10143 ) );

            Assert.False( imap.Login( "ann", "wrong" ) );
            Assert.NotEmpty( imap.GetErrorDescription() );
            // Exactly one error is counted, because Connect succeeded and only Login failed.
            Assert.Equal( 1, errors );
        }

        [Fact]
        public void BatchesUidsByCountAndSize()
        {
            var imap = new ImapProvider();
            // With at most 2 per batch, UIDs 1, 2, 3 split into [1, 2] and [3].
            Assert.Equal( new[] { new long[] { 1, 2 }, new long[] { 3 } }, imap.GetBatchUidSet( new long[] { 1, 2, 3 }, 2 ) );

            var headers = new[] { 10, 20, 30, 100, 5, 5, 5 }.Select( ( size, i ) => new MailHeader( ( i + 1 ).ToString(), DateTime.MinValue, size ) ).ToList();
            var batches = imap.GetBatchDownloadSet( headers, 2, 50 );
            // A limit of 2 messages and 50 bytes, traced: 10+20=30 fills the batch by count; 30
            // starts a new batch; 30+100 is over 50, so 100 starts a batch alone although it is
            // larger than the limit; 100+5 is over 50, so 5 starts a new batch; 5+5 fills it by
            // count; the last 5 is alone.
            Assert.Equal( new[] { new long[] { 1, 2 }, new long[] { 3 }, new long[] { 4 }, new long[] { 5, 6 }, new long[] { 7 } }, batches );
        }
    }
}
