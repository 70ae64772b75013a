using System;
using System.Collections.Generic;
using System.Linq;
using MailBee;
using System.Net.Security;
using MailBee.ImapMail;
using MailBee.Mime;
using MailBee.Security;
using PELDEBEX.Common.Item;

namespace PELDEBEX.Library.Mail
{
    /// <summary>
    /// Shared by the IMAP and POP3 providers.
    /// </summary>
    public enum SslStartupMode
    {
        Manual,
        OnConnect,
        UseStartTls,
        UseStartTlsIfSupported,
    }

    /// <summary>
    /// Uid is zero, so every combination contains it; MailBeeEnvelope is 15 and All is 63.
    /// </summary>
    [Flags]
    public enum EnvelopeParts
    {
        Uid = 0,
        Flags = 1,
        InternalDate = 2,
        Rfc822Size = 4,
        Envelope = 8,
        MailBeeEnvelope = Uid | Flags | InternalDate | Rfc822Size | Envelope,
        BodyStructure = 16,
        MessagePreview = 32,
        /// <summary>
        /// All leaves out the three Gmail parts (64, 128, 256), so these must be added explicitly.
        /// </summary>
        All = MailBeeEnvelope | Envelope | BodyStructure | MessagePreview,
        GmailMessageID = 64,
        GmailThreadID = 128,
        GmailLabels = 256
    }

    public interface IImapProvider
    {
        bool IsDisposed { get; }
        bool ThrowExceptions { get; set; }
        SslStartupMode SslMode { get; set; }
        bool IsIdle { get; }

        void New();
        void Dispose();

        bool Connect(string serverName, int serverPort);
        bool Login(string username, string password);
        bool SelectFolder(string folderPath);
        bool CloseFolder();
        IList<long> Search();
        IList<IList<long>> GetBatchUidSet(IList<long> list, int maxcount);
        /// <summary>
        /// Builds the set string that DownloadMailHeaders, DownloadEntireMessages and
        /// DeleteMessages take.
        /// </summary>
        string GetMessageIndexSet(IList<long> uidList);
        IList<MailHeader> DownloadMailHeaders(string messageIndexSet);
        IList<IList<long>> GetBatchDownloadSet(IList<MailHeader> mailHeaders, int maxcount, long maxSize);
        IList<IMailMessage> DownloadEntireMessages(string messageIndexSet);
        /// <summary>
        /// Begin/End asynchronous pattern: each BeginIdle call is completed by EndIdle.
        /// </summary>
        IAsyncResult BeginIdle(AsyncCallback callback, object state);
        bool DeleteMessages(string messageIndexSet);
        void StopIdle();
        bool EndIdle();
        bool Disconnect();

        bool IsIdleSupported { get; }

        event EventHandler<ImapMessageStatusEventArgs> MessageStatus;
        event EventHandler<ImapServerStatusEventArgs> ServerStatus;
        event EventHandler<ErrorEventArgs> ErrorOccurred;

        IList<ImapMailFolder> LoadAllFolders();
        string GetFolderFullPath(string folderName);
        void UploadMessage(string folderName, string filename);
        string GetErrorDescription();
    }

    /// <summary>
    /// IMAP provider on MailBee's IMAP client
    /// </summary>
    public class ImapProvider : MailProvider<Imap>, IImapProvider
    {
        /// <summary>
        /// Raised on a message status from the server, such as a new message count while idling
        /// </summary>
        public event EventHandler<ImapMessageStatusEventArgs> MessageStatus;

        /// <summary>
        /// Raised on a server status, such as an alert
        /// </summary>
        public event EventHandler<ImapServerStatusEventArgs> ServerStatus;

        /// <summary>
        /// An IDLE is running
        /// </summary>
        public bool IsIdle
        {
            get { return this.Client.IsIdle; }
        }

        /// <summary>
        /// The server offers IDLE
        /// </summary>
        public bool IsIdleSupported
        {
            get { return this.Client.IsIdleSupported; }
        }

        /// <summary>
        /// Makes a fresh client and passes its events on
        /// </summary>
        public override void New()
        {
            base.New();
            this.Client.MessageStatus += ( sender, e ) => this.MessageStatus?.Invoke( this, e );
            this.Client.ServerStatus += ( sender, e ) => this.ServerStatus?.Invoke( this, e );
        }

        /// <summary>
        /// Selects a folder
        /// </summary>
        public bool SelectFolder( string folderPath )
        {
            return this.Client.SelectFolder( folderPath );
        }

        /// <summary>
        /// Closes the selected folder, expunging the messages marked deleted
        /// </summary>
        public bool CloseFolder()
        {
            return this.Client.Close();
        }

        /// <summary>
        /// The UIDs of all messages in the selected folder
        /// </summary>
        public IList<long> Search()
        {
            return this.Client.Search();
        }

        /// <summary>
        /// The UIDs in their order, in lists of at most maxcount
        /// </summary>
        public IList<IList<long>> GetBatchUidSet( IList<long> list, int maxcount )
        {
            return Batch( list, maxcount, long.MaxValue, uid => 0, ( last, uid ) => true );
        }

        /// <summary>
        /// Builds the UID set string
        /// </summary>
        public string GetMessageIndexSet( IList<long> uidList )
        {
            return string.Join( ",", uidList );
        }

        /// <summary>
        /// The headers of a UID set, from their envelopes
        /// </summary>
        public IList<MailHeader> DownloadMailHeaders( string messageIndexSet )
        {
            return this.Client.DownloadEnvelopes( messageIndexSet, (MailBee.ImapMail.EnvelopeParts) EnvelopeParts.MailBeeEnvelope )
                       ?.Select( envelope => new MailHeader( envelope ) ).ToList();
        }

        /// <summary>
        /// The headers' UIDs in order, in lists of at most maxcount messages whose sizes add up to at most
        /// maxSize; a larger message goes in a list of its own
        /// </summary>
        public IList<IList<long>> GetBatchDownloadSet( IList<MailHeader> mailHeaders, int maxcount, long maxSize )
        {
            return Batch( mailHeaders, maxcount, maxSize, header => header.Size, ( last, header ) => true )
                .Select( batch => (IList<long>) batch.Select( header => long.Parse( header.Uid ) ).ToList() ).ToList();
        }

        /// <summary>
        /// The messages of a UID set
        /// </summary>
        public IList<IMailMessage> DownloadEntireMessages( string messageIndexSet )
        {
            return this.Client.DownloadEntireMessages( messageIndexSet )?.Select( message => (IMailMessage) new MailMessage( message ) ).ToList();
        }

        /// <summary>
        /// Starts IDLE on the selected folder
        /// </summary>
        public IAsyncResult BeginIdle( AsyncCallback callback, object state )
        {
            return this.Client.BeginIdle( callback, state );
        }

        /// <summary>
        /// Marks the messages of a UID set deleted
        /// </summary>
        public bool DeleteMessages( string messageIndexSet )
        {
            return this.Client.DeleteMessages( messageIndexSet );
        }

        /// <summary>
        /// Asks IDLE to end
        /// </summary>
        public void StopIdle()
        {
            this.Client.StopIdle();
        }

        /// <summary>
        /// Completes IDLE
        /// </summary>
        public bool EndIdle()
        {
            return this.Client.EndIdle();
        }

        /// <summary>
        /// Every folder on the server
        /// </summary>
        public IList<ImapMailFolder> LoadAllFolders()
        {
            return this.Client.DownloadFolders()?.Select( folder => new ImapMailFolder { Name = folder.Value, FullPath = folder.Key } ).ToList();
        }

        /// <summary>
        /// The full path of the folder with that name, null when there is none
        /// </summary>
        public string GetFolderFullPath( string folderName )
        {
            return this.LoadAllFolders()?.FirstOrDefault( folder => folder.Name == folderName )?.FullPath;
        }

        /// <summary>
        /// Appends a message file to a folder
        /// </summary>
        public void UploadMessage( string folderName, string filename )
        {
            using var message = new MailMessage( filename );
            this.Client.UploadMessage( message.MailBeeMessage, folderName );
        }
    }
}

