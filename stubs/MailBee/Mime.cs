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
    /// <summary>
    /// Body formats
    /// </summary>
    public enum MessageBodyType
    {
        Plain,
        Html
    }

    /// <summary>
    /// How LoadBodyText treats HTML; only KillMsoStyles changes the text here
    /// </summary>
    [Flags]
    public enum ImportBodyOptions
    {
        None = 0,
        KillMsoStyles = 1,
        CleanHtmlCode = 2,
        KeepRelativeReferences = 4
    }

    /// <summary>
    /// How messages are parsed
    /// </summary>
    public class MessageParserConfig
    {
        /// <summary>
        /// Dates are read as UTC, otherwise as local time
        /// </summary>
        public bool DatesAsUtc { get; set; }

        /// <summary>
        /// LoadMessage reads the header only
        /// </summary>
        public bool ParseHeaderOnly { get; set; }
    }

    /// <summary>
    /// An e-mail address with its display name
    /// </summary>
    public class EmailAddress
    {
        /// <summary>
        /// Creates the address
        /// </summary>
        public EmailAddress( string email, string displayName )
        {
            this.Email = email ?? string.Empty;
            this.DisplayName = displayName;
        }

        /// <summary>
        /// The bare address, empty when there is none
        /// </summary>
        public string Email { get; }

        /// <summary>
        /// The display name
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// The address as a header writes it
        /// </summary>
        public string AsString
        {
            get { return new MailboxAddress( this.DisplayName, this.Email ).ToString(); }
        }
    }

    /// <summary>
    /// An e-mail message
    /// </summary>
    public class MailMessage : IDisposable
    {
        /// <summary>
        /// Creates an empty message
        /// </summary>
        public MailMessage() : this( new MimeMessage() )
        {
        }

        internal MailMessage( MimeMessage mime )
        {
            this.Mime = mime;
        }

        internal MimeMessage Mime { get; private set; }

        /// <summary>
        /// Parser settings
        /// </summary>
        public MessageParserConfig Parser { get; } = new MessageParserConfig();

        /// <summary>
        /// The UID a server gave the message, set by the protocol clients
        /// </summary>
        public object UidOnServer { get; set; }

        /// <summary>
        /// The size a server gave the message, set by the protocol clients
        /// </summary>
        public long SizeOnServer { get; set; }

        /// <summary>
        /// The first From: address, empty when there is none
        /// </summary>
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

        /// <summary>
        /// The To: addresses
        /// </summary>
        public InternetAddressList To
        {
            get { return this.Mime.To; }
        }

        /// <summary>
        /// The headers, top down
        /// </summary>
        public HeaderList Headers
        {
            get { return this.Mime.Headers; }
        }

        /// <summary>
        /// The attachments and attached messages
        /// </summary>
        public IList<MimeEntity> Attachments
        {
            get { return this.Mime.BodyParts.Where( part => part.IsAttachment || part is MessagePart ).ToList(); }
        }

        /// <summary>
        /// Subject
        /// </summary>
        public string Subject
        {
            get { return this.Mime.Subject; }
            set { this.Mime.Subject = value; }
        }

        /// <summary>
        /// Message-ID
        /// </summary>
        public string MessageID
        {
            get { return this.Mime.MessageId; }
            set { this.Mime.MessageId = value; }
        }

        /// <summary>
        /// The charset of the first text part
        /// </summary>
        public string Charset
        {
            get { return this.Mime.BodyParts.OfType<TextPart>().FirstOrDefault()?.ContentType.Charset; }
        }

        /// <summary>
        /// The plain text body
        /// </summary>
        public string BodyPlainText
        {
            get { return this.Mime.TextBody; }
            set { this.SetBody( MessageBodyType.Plain, Encoding.UTF8, value ); }
        }

        /// <summary>
        /// The Date: header, MinValue when absent
        /// </summary>
        public DateTime Date
        {
            get { return this.ParseDate( this.Mime.Headers[ HeaderId.Date ] ); }
            set { this.Mime.Date = value; }
        }

        /// <summary>
        /// The date of the newest Received: header, MinValue when absent
        /// </summary>
        public DateTime DateReceived
        {
            get { return this.ParseDate( this.Mime.Headers[ HeaderId.Received ] ); }
        }

        /// <summary>
        /// The Resent-Date: header, MinValue when absent
        /// </summary>
        public DateTime DateSent
        {
            get { return this.ParseDate( this.Mime.Headers[ HeaderId.ResentDate ] ); }
        }

        /// <summary>
        /// Parses a message file, only its header when Parser.ParseHeaderOnly is set
        /// </summary>
        public void LoadMessage( string filename )
        {
            using ( var stream = File.OpenRead( filename ) )
            {
                this.Mime = this.Parser.ParseHeaderOnly
                                ? new MimeMessage( new MimeParser( stream ).ParseHeaders() )
                                : MimeMessage.Load( stream );
            }
        }

        /// <summary>
        /// Writes the message to a file
        /// </summary>
        public bool SaveMessage( string filename )
        {
            this.Mime.WriteTo( filename );
            return true;
        }

        /// <summary>
        /// A separate copy of the message
        /// </summary>
        public MailMessage Clone()
        {
            var stream = new MemoryStream();
            this.Mime.WriteTo( stream );
            stream.Position = 0;
            return new MailMessage( MimeMessage.Load( stream ) );
        }

        /// <summary>
        /// Makes a text or HTML file the message body
        /// </summary>
        public void LoadBodyText( string filename, MessageBodyType bodyType, Encoding encoding, ImportBodyOptions options )
        {
            var text = File.ReadAllText( filename, encoding );
            if ( bodyType == MessageBodyType.Html && options.HasFlag( ImportBodyOptions.KillMsoStyles ) )
            {
                text = Regex.Replace( text, @"mso-[\w-]+\s*:[^;""']*;?\s*", string.Empty );
            }

            this.SetBody( bodyType, encoding, text );
        }

        /// <summary>
        /// Releases the message
        /// </summary>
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

    /// <summary>
    /// The calls the library makes on MimeKit's lists and parts
    /// </summary>
    public static class MimeExtensions
    {
        /// <summary>
        /// Replaces the first header of that name, or adds another
        /// </summary>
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

        /// <summary>
        /// Adds an address
        /// </summary>
        public static void Add( this InternetAddressList list, string email, string displayName )
        {
            list.Add( new MailboxAddress( displayName, email ) );
        }

        /// <summary>
        /// The message an attachment holds, null when it holds none
        /// </summary>
        public static MailMessage GetEncapsulatedMessage( this MimeEntity attachment )
        {
            var part = attachment as MessagePart;
            return part == null ? null : new MailMessage( part.Message );
        }
    }
}
