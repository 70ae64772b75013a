using System;
using MailBee.Mime;

namespace PELDEBEX.Library.Mail
{
    /// <summary>
    /// Class that encapsulates an email message
    /// </summary>
    public class MailMessage : IMailMessage, IDisposable
    {
        #region Declarations

        private readonly global::MailBee.Mime.MailMessage mailMessage;

        private bool disposed;

        #endregion

        #region Class Lifetime

        /// <summary>
        /// Class constructor that creates just the MailBee mail message object
        /// </summary>
        /// <param name="filename">Filename or record number to be loaded</param>
        public MailMessage( string filename )
        {
            this.mailMessage = new MailBee.Mime.MailMessage();
            // Parsed dates are read as UTC so the Date fallback below stays comparable with
            // DateTime.UtcNow. Every constructor sets this before loading or reading any date.
            this.mailMessage.Parser.DatesAsUtc = true;
            this.mailMessage.LoadMessage( filename );
        }

        /// <summary>
        /// Class constructor that creates just the MailBee mail message object
        /// </summary>
        public MailMessage()
        {
            this.mailMessage = new MailBee.Mime.MailMessage();
            this.mailMessage.Parser.DatesAsUtc = true;
        }

        /// <summary>
        /// Class copy constructor for the MailBee mail message class
        /// </summary>
        /// <param name="mailMessage">MailBee mail message object</param>
        internal MailMessage( global::MailBee.Mime.MailMessage mailMessage )
        {
            // The wrapper takes over the given message instead of copying it; disposing this
            // wrapper also disposes that object. The parser flag is changed on the shared
            // instance.
            this.mailMessage = mailMessage;
            this.mailMessage.Parser.DatesAsUtc = true;
        }

        /// <summary>
        /// Releases the resources held by this message
        /// </summary>
        public void Dispose()
        {
            this.Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Class finalizer
        /// </summary>
        ~MailMessage()
        {
            this.Dispose( false );
        }

        /// <summary>
        /// Releases the underlying MailBee mail message object
        /// </summary>
        /// <param name="disposing">True when called from Dispose</param>
        protected void Dispose( bool disposing )
        {
            // The disposed flag makes repeated Dispose calls harmless.
            if ( !this.disposed )
            {
                // The finalizer passes false, so the wrapped object is released only by an
                // explicit Dispose and never from the finalizer thread.
                if ( disposing )
                {
                    this.mailMessage.Dispose();
                }

                this.disposed = true;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Underlying MailBee mail message object
        /// </summary>
        internal global::MailBee.Mime.MailMessage MailBeeMessage
        {
            get
            {
                return this.mailMessage;
            }
        }

        /// <summary>
        /// From: address
        /// </summary>
        public string From
        {
            get
            {
                return this.mailMessage.From.AsString;
            }
        }

        /// <summary>
        /// From: address
        /// </summary>
        public string FromEmail
        {
            get
            {
                return this.mailMessage.From.Email;
            }
        }

        /// <summary>
        /// Message body
        /// </summary>
        public string BodyPlainText
        {
            get
            {
                return this.mailMessage.BodyPlainText;
            }
            set
            {
                this.mailMessage.BodyPlainText = value;
            }
        }

        /// <summary>
        /// Message subject
        /// </summary>
        public string Subject
        {
            get
            {
                return this.mailMessage.Subject;
            }
            set
            {
                this.mailMessage.Subject = value;
            }
        }

        /// <summary>
        /// Message character encoding
        /// </summary>
        public string Charset
        {
            get
            {
                return this.mailMessage.Charset;
            }
        }

        /// <summary>
        /// Message ID
        /// </summary>
        public string MessageId
        {
            get
            {
                return this.mailMessage.MessageID;
            }
            set
            {
                this.mailMessage.MessageID = value;
            }
        }

        /// <summary>
        /// Message creation date
        /// </summary>
        public DateTime Date
        {
            get
            {
                // Priority order is received date, then Date, then DateSent, with MinValue meaning
                // unset. When all three are unset, the current UTC time is returned, so reading
                // this property twice can give different values.
                if ( this.mailMessage.DateReceived != DateTime.MinValue )
                {
                    return this.mailMessage.DateReceived;
                }
                else if ( this.mailMessage.Date != DateTime.MinValue )
                {
                    return this.mailMessage.Date;
                }
                else if ( this.mailMessage.DateSent != DateTime.MinValue )
                {
                    return this.mailMessage.DateSent;
                }
                else
                {
                    return DateTime.UtcNow;
                }
            }
            set
            {
                // The setter writes only Date. A message that already has a received date keeps
                // returning that date from the getter.
                this.mailMessage.Date = value;
            }
        }

        /// <summary>
        /// Unique server ID
        /// </summary>
        public Object UidOnServer
        {
            get { return this.mailMessage.UidOnServer; }
        }

        /// <summary>
        /// Size of the message
        /// </summary>
        public long SizeOnServer
        {
            get
            {
                return this.mailMessage.SizeOnServer;
            }
        }
        #endregion

        /// <summary>
        /// Sets the sendFrom email address and the fullName 
        /// </summary>
        /// <param name="emailAddress">Email address</param>
        /// <param name="fullName">Full name of the email address holder</param>
        public void AddFrom( string emailAddress, string fullName = null )
        {
            this.mailMessage.From = new EmailAddress( emailAddress, fullName );
        }

        /// <summary>
        /// Adds a sendTo email address
        /// </summary>
        /// <param name="emailAddress">Email address</param>
        /// <param name="fullName">Full name of the email address holder</param>
        public void AddTo( string emailAddress, string fullName = null )
        {
            this.mailMessage.To.Add( emailAddress, fullName );
        }

        /// <summary>
        /// Extracts the encapsulated email from the attachment
        /// </summary>
        /// <param name="index">Index into the mailBee attachment collection</param>
        /// <returns>A mail message with the attachment values</returns>
        public MailMessage GetAttachedMessage( int index = 0 )
        {
            // Without an attachment at the index, this returns a clone of the whole message.
            var mailMessage = this.mailMessage.Attachments.Count > index
                                 ? this.mailMessage.Attachments[index].GetEncapsulatedMessage()
                                 : this.mailMessage.Clone();

            return new MailMessage( mailMessage );
        }

        /// <summary>
        /// Adds an email header
        /// </summary>
        /// <param name="key">Name of the header</param>
        /// <param name="value">Value of the header</param>
        /// <param name="overwrite">Overwrite existing header data ( always at top of stack )</param>
        public void AddHeader( string key, string value, bool overwrite = true )
        {
            // With overwrite set to true, an existing header of the same name is replaced; with
            // false, another copy is added.
            this.mailMessage.Headers.Add( key, value, overwrite );
        }

        /// <summary>
        /// Gets an email header (looks into the entire stack of headers - always searching top header down)
        /// </summary>
        /// <param name="key">Header name</param>
        /// <returns>The value of the header</returns>
        public string GetHeader( string key )
        {
            return this.mailMessage.Headers[ key ];
        }

        /// <summary>
        /// Saves the contents of an email to disk
        /// </summary>
        /// <param name="filename">Filename to save the email to</param>
        /// <returns>True, if the email was saved successfully; otherwise False</returns>
        public bool Save( string filename )
        {
            return this.mailMessage.SaveMessage( filename );
        }

        /// <summary>
        /// Loads the MailMessage.BodyText from the specified html file.  It will also encode the embedded images
        /// The encoding is set to UTF8
        /// </summary>
        /// <param name="htmlFilename">Name of the html file</param>
        /// <param name="messageBodyType">Flag to indicate if the resulting confirmation mail should contain as HTML or Plaintext</param>
        public void LoadBodyText( string htmlFilename, MessageBodyType messageBodyType = MessageBodyType.Html)
        {
            // The import strips MSO styles, cleans the HTML and embeds the files, such as images,
            // that it references by relative path.
            const ImportBodyOptions importOptions =
                ImportBodyOptions.KillMsoStyles | ImportBodyOptions.CleanHtmlCode | ImportBodyOptions.ImportRelatedFiles;

            mailMessage.LoadBodyText( htmlFilename, (global::MailBee.Mime.MessageBodyType) messageBodyType, System.Text.Encoding.UTF8, importOptions);
        }
    }
}
