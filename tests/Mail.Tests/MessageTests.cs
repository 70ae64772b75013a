/*
 * Tests MailMessage, MailMessageUtils and MailHeader against small message files that the Eml
 * helper writes to the temp folder. Reading tests parse headers, body, charset and dates from such
 * files. Composing tests build a message in memory, save it and parse the saved file back. The
 * MailHeader test checks that equality and hashing follow the Uid, date, size and file list.
 */
using System;
using System.IO;
using PELDEBEX.Library.Mail;
using Xunit;

namespace Mail.Tests
{
    public class MessageTests
    {
        /// <summary>
        /// Writes a message file; | stands for a line break
        /// </summary>
        internal static string Eml( string headers, string body = "Hello" )
        {
            var file = Path.GetTempFileName();
            // Two bars give the blank line that ends the headers, and the body gets a trailing
            // break; Eml( "Subject: none" ) writes Subject: none, CRLF, CRLF, Hello, CRLF.
            File.WriteAllText( file, ( headers + "||" + body + "|" ).Replace( "|", "\r\n" ) );
            return file;
        }

        [Fact]
        public void ReadsAStoredMessageAndItsDateInOrder()
        {
            // Date must come from the topmost Received stamp, 10:00 at +0100, read as 09:00 UTC,
            // ahead of the older stamp and the Date and Resent-Date headers.
            const string Received = "Received: from a by b; Tue, 1 Dec 2026 10:00:00 +0100|Received: from c by a; Mon, 30 Nov 2026 10:00:00 +0000|";
            const string Headers = "Date: Sun, 29 Nov 2026 10:00:00 +0000|Resent-Date: Sat, 28 Nov 2026 10:00:00 +0000";
            var message = new MailMessage( Eml( "From: Ann <ann@example.com>|Subject: Hi|Message-ID: <1@example.com>|X-Tag: t|Content-Type: text/plain; charset=utf-8|" + Received + Headers ) );

            // The display name comes back quoted although the file has it bare.
            Assert.Equal( "\"Ann\" <ann@example.com>", message.From );
            Assert.Equal( "ann@example.com", message.FromEmail );
            Assert.Equal( "Hi", message.Subject );
            // The body was written as Hello plus CRLF, so this expects the break read back as a
            // bare LF.
            Assert.Equal( "Hello\n", message.BodyPlainText );
            Assert.Equal( "utf-8", message.Charset );
            Assert.Equal( "1@example.com", message.MessageId );
            Assert.Equal( "t", message.GetHeader( "X-Tag" ) );
            Assert.Equal( new DateTime( 2026, 12, 1, 9, 0, 0 ), message.Date );
            Assert.Equal( new DateTime( 2026, 11, 29, 10, 0, 0 ), new MailMessage( Eml( Headers ) ).Date );
            // 38 is the length of the Date line with its bar, so only Resent-Date is left to
            // supply the date.
            Assert.Equal( new DateTime( 2026, 11, 28, 10, 0, 0 ), new MailMessage( Eml( Headers.Substring( 38 ) ) ).Date );
            var empty = new MailMessage( Eml( "Subject: none" ) );
            // With no date header at all, Date is expected to be the current UTC time, checked
            // within the last minute.
            Assert.InRange( empty.Date, DateTime.UtcNow.AddMinutes( -1 ), DateTime.UtcNow );
            Assert.Equal( string.Empty, empty.FromEmail );
        }

        [Fact]
        public void ComposesAndSavesAMessage()
        {
            var message = new MailMessage();
            message.AddFrom( "ann@example.com", "Ann" );
            message.AddTo( "bob@example.com", "Bob" );
            message.AddTo( "cy@example.com" );
            message.Subject = "Plans";
            message.BodyPlainText = "Text";
            message.MessageId = "2@example.com";
            // Saved as UTC midnight, it is later compared with a DateTime of unspecified kind,
            // which DateTime equality ignores.
            message.Date = new DateTime( 2026, 12, 1, 0, 0, 0, DateTimeKind.Utc );
            message.AddHeader( "X-Tag", "a" );
            // The asserts below expect true to replace a with b and false to add a second X-Tag
            // line, while GetHeader returns b, the first one.
            message.AddHeader( "X-Tag", "b", true );
            message.AddHeader( "X-Tag", "c", false );
            var file = Path.GetTempFileName();

            Assert.True( message.Save( file ) );
            var read = new MailMessage( file );
            Assert.Equal( "ann@example.com", read.FromEmail );
            Assert.Equal( "Plans", read.Subject );
            Assert.Equal( "Text", read.BodyPlainText.TrimEnd() );
            Assert.Equal( "2@example.com", read.MessageId );
            Assert.Equal( new DateTime( 2026, 12, 1 ), read.Date );
            Assert.Equal( "b", read.GetHeader( "X-Tag" ) );
            var text = File.ReadAllText( file );
            // A named recipient is written without quotes and an unnamed one as the bare address,
            // both on one To line.
            Assert.Contains( "To: Bob <bob@example.com>, cy@example.com", text );
            Assert.Contains( "X-Tag: c", text );
        }

        [Fact]
        public void LoadsTheBodyFromHtmlOrText()
        {
            var message = new MailMessage();
            var html = Path.GetTempFileName();
            // The image is named after the HTML file plus .gif and referenced by file name only,
            // so it must be found beside the HTML file.
            File.WriteAllText( html + ".gif", "GIF" );
            File.WriteAllText( html, "<p style=\"mso-line-height: 1; color: red\">Hi</p><img src=\"" + Path.GetFileName( html ) + ".gif\">" );
            message.LoadBodyText( html );
            var file = Path.GetTempFileName();
            message.Save( file );
            var text = File.ReadAllText( file );
            Assert.Contains( "text/html", text );
            // The mso- style entry is dropped, other styles stay, and the image source becomes a
            // cid: reference.
            Assert.Contains( "<p style=\"color: red\">Hi</p><img src=\"cid:", text );

            // With the Plain type the file is taken as the body word for word, markup included.
            message.LoadBodyText( html, MessageBodyType.Plain );
            Assert.Equal( File.ReadAllText( html ), message.BodyPlainText );
        }

        [Fact]
        public void TakesTheAttachedMessageOrACopy()
        {
            var inner = "Content-Type: message/rfc822||From: in@example.com|Subject: Inner||Inside|--b--";
            var outer = new MailMessage( Eml( "From: out@example.com|Subject: Outer|Content-Type: multipart/mixed; boundary=b", "--b|Content-Type: text/plain||Hi|--b|" + inner ) );
            Assert.Equal( "Inner", outer.GetAttachedMessage().Subject );

            var plain = new MailMessage( Eml( "From: out@example.com|Subject: Alone" ) );
            var copy = plain.GetAttachedMessage();
            // Without an attached message a separate object with the same content comes back.
            Assert.NotSame( plain, copy );
            Assert.Equal( "Alone", copy.Subject );
        }

        [Fact]
        public void GivesTheSenderOfAFile()
        {
            Assert.Equal( "ann@example.com", new MailMessageUtils().GetFromEmailAddress( Eml( "From: Ann <ann@example.com>" ) ) );
        }

        [Fact]
        public void ComparesAndHashesMailHeaders()
        {
            var date = new DateTime( 2026, 12, 1 );
            var header = new MailHeader( "7", date, 10 );
            var other = new MailHeader( "7", date, 10 );
            header.EmailFiles.Add( "a.eml" );
            other.EmailFiles.Add( "a.eml" );

            Assert.True( header.Equals( other ) );
            Assert.True( header == other );
            Assert.Equal( header.GetHashCode(), other.GetHashCode() );
            other.EmailFiles.Add( "b.eml" );
            Assert.True( header != other );
            // A null list against a filled one is unequal, while two headers made with the
            // parameterless form and the same Uid compare equal.
            other.EmailFiles = null;
            Assert.False( header.Equals( other ) );
            Assert.True( new MailHeader { Uid = "7" } == new MailHeader { Uid = "7" } );

            var message = new MailMessage( Eml( "Date: Tue, 1 Dec 2026 00:00:00 +0000" ) );
            message.MailBeeMessage.UidOnServer = 5L;
            message.MailBeeMessage.SizeOnServer = 42;
            // Built from a message, a header is expected to take its Uid from UidOnServer as text,
            // its size from SizeOnServer, its date from the Date header, and to carry no file
            // list.
            Assert.True( new MailHeader( message ) == new MailHeader( "5", date, 42 ) { EmailFiles = null } );
        }
    }
}
