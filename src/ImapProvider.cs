using System;
using System.Collections.Generic;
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
}
