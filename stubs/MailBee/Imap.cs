// Stand-in for the MailBee.NET component, which no registry here serves: its IMAP client, handing
// on to MailKit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MailBee.Mime;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;

namespace MailBee.ImapMail
{
    [Flags]
    public enum EnvelopeParts
    {
        Uid = 0,
        Flags = 1,
        InternalDate = 2,
        Rfc822Size = 4,
        Envelope = 8
    }

    public class Envelope
    {
        public long Uid { get; set; }

        public DateTime Date { get; set; }

        public DateTime DateReceived { get; set; }

        public long Size { get; set; }
    }

    public class ImapMessageStatusEventArgs : EventArgs
    {
        public ImapMessageStatusEventArgs( long messageCount )
        {
            this.MessageCount = messageCount;
        }

        public long MessageCount { get; }
    }

    public class ImapServerStatusEventArgs : EventArgs
    {
        public ImapServerStatusEventArgs( string text )
        {
            this.Text = text;
        }

        public string Text { get; }
    }

    /// <summary>
    /// IMAP client; the message sets are UID sets such as "1,4:6"
    /// </summary>
    public class Imap : MailClient
    {
        private static readonly MessageSummaryItems[] SummaryItems =
            { MessageSummaryItems.Flags, MessageSummaryItems.InternalDate, MessageSummaryItems.Size, MessageSummaryItems.Envelope };

        private IMailFolder folder;

        private CancellationTokenSource idleDone;

        private Task idle;

        public Imap() : base( new ImapClient() )
        {
            this.Client.Alert += ( sender, e ) => this.ServerStatus?.Invoke( this, new ImapServerStatusEventArgs( e.Message ) );
        }

        public event EventHandler<ImapMessageStatusEventArgs> MessageStatus;

        public event EventHandler<ImapServerStatusEventArgs> ServerStatus;

        private ImapClient Client
        {
            get { return (ImapClient) this.Service; }
        }

        public bool IsIdle
        {
            get { return this.idle != null && !this.idle.IsCompleted; }
        }

        public bool IsIdleSupported
        {
            get { return this.Client.Capabilities.HasFlag( ImapCapabilities.Idle ); }
        }

        public bool SelectFolder( string folderName )
        {
            return this.Run( () =>
            {
                this.folder = this.Client.GetFolder( folderName );
                this.folder.CountChanged -= this.OnCountChanged;
                this.folder.CountChanged += this.OnCountChanged;
                this.folder.Open( FolderAccess.ReadWrite );
            } );
        }

        public bool Close()
        {
            return this.Run( () => this.folder.Close( true ) );
        }

        public List<long> Search()
        {
            return this.Run( () => this.folder.Search( SearchQuery.All ).Select( uid => (long) uid.Id ).ToList() );
        }

        public List<Envelope> DownloadEnvelopes( string uidSet, EnvelopeParts parts )
        {
            var items = MessageSummaryItems.UniqueId;
            for ( var i = 0; i < SummaryItems.Length; i++ )
            {
                items |= ( (int) parts & 1 << i ) != 0 ? SummaryItems[ i ] : 0;
            }

            return this.Run( () => this.folder.Fetch( Uids( uidSet ), items ).Select( summary => new Envelope
            {
                Uid = summary.UniqueId.Id,
                Date = summary.Envelope?.Date?.UtcDateTime ?? DateTime.MinValue,
                DateReceived = summary.InternalDate?.UtcDateTime ?? DateTime.MinValue,
                Size = summary.Size ?? 0
            } ).ToList() );
        }

        public List<MailMessage> DownloadEntireMessages( string uidSet )
        {
            return this.Run( () => this.folder.Fetch( Uids( uidSet ), MessageSummaryItems.UniqueId | MessageSummaryItems.Size ).Select(
                summary => new MailMessage( this.folder.GetMessage( summary.UniqueId ) ) { UidOnServer = (long) summary.UniqueId.Id, SizeOnServer = summary.Size ?? 0 } ).ToList() );
        }

        public bool DeleteMessages( string uidSet )
        {
            return this.Run( () => this.folder.AddFlags( Uids( uidSet ), MessageFlags.Deleted, true ) );
        }

        public Dictionary<string, string> DownloadFolders()
        {
            return this.Run( () => this.Client.GetFolders( this.Client.PersonalNamespaces[ 0 ] ).ToDictionary( f => f.FullName, f => f.Name ) );
        }

        public bool UploadMessage( MailMessage message, string folderName )
        {
            return this.Run( () => { this.Client.GetFolder( folderName ).Append( message.Mime ); } );
        }

        public IAsyncResult BeginIdle( AsyncCallback callback, object state )
        {
            this.idleDone = new CancellationTokenSource();
            var done = this.idleDone.Token;
            this.idle = Task.Factory.StartNew( s => this.Client.Idle( done ), state );
            if ( callback != null )
            {
                this.idle.ContinueWith( task => callback( task ) );
            }

            return this.idle;
        }

        public void StopIdle()
        {
            this.idleDone.Cancel();
        }

        public bool EndIdle()
        {
            return this.Run( () => this.idle.Wait() );
        }

        private static UniqueIdSet Uids( string uidSet )
        {
            UniqueIdSet uids;
            UniqueIdSet.TryParse( uidSet, out uids );
            return uids;
        }

        private void OnCountChanged( object sender, EventArgs e )
        {
            this.MessageStatus?.Invoke( this, new ImapMessageStatusEventArgs( this.folder.Count ) );
        }
    }
}
