/*
 * Builds a plain-text message to the user, saves it to a temporary file and prints its sender,
 * then uploads that file to the IMAP INBOX, prints UID, receive date and size for each message
 * Search finds there, and lists the POP3 server's UIDs.
 */
using System;
using System.IO;
using PELDEBEX.Library.Mail;

// A caller's short tour of the library. Arguments: host, IMAP port, POP3 port, user name, password.
var message = new MailMessage();
message.AddFrom( "ann@example.com", "Ann" );
// args[3] is both the login name and the local part of this address.
message.AddTo( args[ 3 ] + "@example.com" );
message.Subject = "Example";
message.BodyPlainText = "Hello";
var file = Path.GetTempFileName();
message.Save( file );
Console.WriteLine( "Sender: " + new MailMessageUtils().GetFromEmailAddress( file ) );

var imap = new ImapProvider();
imap.Connect( args[ 0 ], int.Parse( args[ 1 ] ) );
imap.Login( args[ 3 ], args[ 4 ] );
imap.UploadMessage( "INBOX", file );
imap.SelectFolder( "INBOX" );
foreach ( var header in imap.DownloadMailHeaders( imap.GetMessageIndexSet( imap.Search() ) ) )
{
    Console.WriteLine( "IMAP header: UID " + header.Uid + ", " + header.DateReceived + ", " + header.Size + " bytes" );
}

imap.Disconnect();

var pop3 = new Pop3Provider();
pop3.Connect( args[ 0 ], int.Parse( args[ 2 ] ) );
pop3.Login( args[ 3 ], args[ 4 ] );
Console.WriteLine( "POP3 UIDs: " + string.Join( ", ", pop3.GetMessageUids() ) );
pop3.Disconnect();
