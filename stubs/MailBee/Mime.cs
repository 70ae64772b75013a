// Stand-in for the MailBee.NET component, which no registry here serves: its message class,
// handing on to MimeKit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;
using MimeKit.Utils;

namespace MailBee.Mime
{
    public enum MessageBodyType
    {
        Plain,
        Html
    }

    [Flags]
    public enum ImportBodyOptions
    {
        KillMsoStyles = 1,
        CleanHtmlCode = 2,
        ImportRelatedFiles = 4
    }

    public class MessageParserConfig
    {
        public bool DatesAsUtc { get; set; }

        public bool ParseHeaderOnly { get; set; }
    }

    public class EmailAddress
    {
        public EmailAddress( string email, string displayName )
        {
            this.Email = email ?? string.Empty;
            this.DisplayName = displayName;
        }

        public string Email { get; }

        public string DisplayName { get; }

        public string AsString
        {
            get { return new MailboxAddress( this.DisplayName, this.Email ).ToString(); }
        }
    }

    public class MailMessage : IDisposable
    {
        public MailMessage() : this( new MimeMessage() )
        {
        }

        internal MailMessage( MimeMessage mime )
        {
            this.Mime = mime;
        }

        internal MimeMessage Mime { get; private set; }

        public MessageParserConfig Parser { get; } = new MessageParserConfig();

        public object UidOnServer { get; set; }

        public long SizeOnServer { get; set; }

        public EmailAddress From
        {
            get
            {
                var mailbox = this.Mime.From.Mailboxes.FirstOrDefault();
                return new EmailAddress( mailbox?.Address, mailbox?.Name );
            }
            set
            {
                this.Mime.From.Clear();
                this.Mime.From.Add( value.Email, value.DisplayName );
            }
        }

        public InternetAddressList To
        {
            get { return this.Mime.To; }
        }

        public HeaderList Headers
        {
            get { return this.Mime.Headers; }
        }

        public IList<MimeEntity> Attachments
        {
            get { return this.Mime.BodyParts.Where( part => part.IsAttachment || part is MessagePart ).ToList(); }
        }

        public string Subject
        {
            get { return this.Mime.Subject; }
            set { this.Mime.Subject = value; }
        }

        public string MessageID
        {
            get { return this.Mime.MessageId; }
            set { this.Mime.MessageId = value; }
        }

        public string Charset
        {
            get { return this.Mime.BodyParts.OfType<TextPart>().FirstOrDefault()?.ContentType.Charset; }
        }

        public string BodyPlainText
        {
            get { return this.Mime.TextBody; }
            set { this.SetBody( MessageBodyType.Plain, Encoding.UTF8, value ); }
        }

        public DateTime Date
        {
            get { return this.ParseDate( this.Mime.Headers[ HeaderId.Date ] ); }
            set { this.Mime.Date = value; }
        }

        public DateTime DateReceived
        {
            get { return this.ParseDate( this.Mime.Headers[ HeaderId.Received ] ); }
        }

        public DateTime DateSent
        {
            get { return this.ParseDate( this.Mime.Headers[ HeaderId.ResentDate ] ); }
        }

        public void LoadMessage( string filename )
        {
            using ( var stream = File.OpenRead( filename ) )
            {
                this.Mime = this.Parser.ParseHeaderOnly
                                ? new MimeMessage( new MimeParser( stream ).ParseHeaders() )
                                : MimeMessage.Load( stream );
            }
        }

        public bool SaveMessage( string filename )
        {
            this.Mime.WriteTo( filename );
            return true;
        }

        public MailMessage Clone()
        {
            var stream = new MemoryStream();
            this.Mime.WriteTo( stream );
            stream.Position = 0;
            return new MailMessage( MimeMessage.Load( stream ) );
        }

        public void LoadBodyText( string filename, MessageBodyType bodyType, Encoding encoding, ImportBodyOptions options )
        {
            var text = File.ReadAllText( filename, encoding );
            var related = new AttachmentCollection( true );
            if ( bodyType == MessageBodyType.Html && options.HasFlag( ImportBodyOptions.KillMsoStyles ) )
            {
                text = Regex.Replace( text, @"mso-[\w-]+\s*:[^;""']*;?\s*", string.Empty );
            }

            if ( bodyType == MessageBodyType.Html && options.HasFlag( ImportBodyOptions.ImportRelatedFiles ) )
            {
                text = Regex.Replace( text, @"(?<=src="")[^"":]+(?="")", file =>
                    "cid:" + ( related.Add( Path.Combine( Path.GetDirectoryName( filename ), file.Value ) ).ContentId = MimeUtils.GenerateMessageId() ) );
            }

            this.SetBody( bodyType, encoding, text );
            if ( related.Count > 0 )
            {
                related.Insert( 0, this.Mime.Body );
                this.Mime.Body = new MultipartRelated( related.ToArray() );
            }
        }

        public void Dispose()
        {
            this.Mime.Dispose();
        }

        private void SetBody( MessageBodyType bodyType, Encoding encoding, string text )
        {
            var part = new TextPart( bodyType.ToString().ToLowerInvariant() );
            part.SetText( encoding, text );
            this.Mime.Body = part;
        }

        private DateTime ParseDate( string value )
        {
            DateTimeOffset date;
            if ( value == null || !DateUtils.TryParse( value.Substring( value.LastIndexOf( ';' ) + 1 ), out date ) )
            {
                return DateTime.MinValue;
            }

            return this.Parser.DatesAsUtc ? date.UtcDateTime : date.LocalDateTime;
        }
    }

    public static class MimeExtensions
    {
        public static void Add( this HeaderList headers, string name, string value, bool overwrite )
        {
            if ( overwrite )
            {
                headers[ name ] = value;
            }
            else
            {
                headers.Add( name, value );
            }
        }

        public static void Add( this InternetAddressList list, string email, string displayName )
        {
            list.Add( new MailboxAddress( displayName, email ) );
        }

        public static MailMessage GetEncapsulatedMessage( this MimeEntity attachment )
        {
            var part = attachment as MessagePart;
            return part == null ? null : new MailMessage( part.Message );
        }
    }
}
