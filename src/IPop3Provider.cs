/*
 * Declares the POP3 client contract and the flag set of authentication methods it can report or be
 * told to use. Its members cover creating and disposing a client, connecting, logging in, listing
 * UIDs, splitting messages into batches, downloading headers or whole messages and deleting them
 * by start index and count, and error reporting.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using MailBee;
using MailBee.Mime;
using MailBee.Pop3Mail;

namespace PELDEBEX.Library.Mail
{
    [Flags]
    public enum AuthenticationMethods
    {
        None = 0,
        Regular = 1 << 0,
        Apop = 1 << 1,
        SaslUserDefined = 1 << 2,
        SaslLogin = 1 << 3,
        SaslPlain = 1 << 4,
        SaslCramMD5 = 1 << 5,
        SaslDigestMD5 = 1 << 6,
        SaslNtlm = 1 << 7,
        SaslMsn = 1 << 8,
        SaslGssApi = 1 << 9,
        SaslOAuth = 1 << 10,
        SaslOAuth2 = 1 << 11,
        /// <summary>
        /// Auto sets bits 0 to 11, exactly the twelve methods above combined, so Auto &amp; Apop is
        /// nonzero.
        /// </summary>
        Auto = 0x0FFF,
    };

    public interface IPop3Provider
    {
        bool IsDisposed { get; }
        bool ThrowExceptions { get; set; }
        SslStartupMode SslMode { get; set; }

        void New();
        void Dispose();

        bool Connect(string serverName, int serverPort);
        AuthenticationMethods GetSupportedAuthMethods();
        bool Login(string username, string password);
        bool Login(string username, string password, AuthenticationMethods authMethods);
        string[] GetMessageUids();
        int GetMessageIndexFromUid(string uid);
        IList<Tuple<int, int>> GetBatchUidSet(IList<int> list, int maxcount);
        /// <summary>
        /// Batches are bounded both by maxcount messages and by maxSize, over headers keyed by int.
        /// </summary>
        IList<Tuple<int, int>> GetBatchDownloadSet(IDictionary<int, MailHeader> list, int maxcount, long maxSize);
        IList<MailHeader> DownloadHeaders(int startIndex, int count);
        IList<IMailMessage> DownloadEntireMessages(int startIndex, int count);
        bool DeleteMessages(int startIndex, int count);
        bool Disconnect();
        string GetErrorDescription();
        event EventHandler<ErrorEventArgs> ErrorOccurred;
    }
}
