using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using MailBee.ImapMail;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Library.Mail
{
    /// <summary>
    /// Class that encapsulates a subset of an email; an email header
    /// </summary>
    [Serializable]
    public class MailHeader : IEquatable<MailHeader>
    {
        #region Declarations

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private IList< string > emailFiles;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private DateTime dateReceived;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string uid;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private long size;

        #endregion

        /// <summary>
        /// Creates a blank email header
        /// </summary>
        public MailHeader()
        {
        }

        /// <summary>
        /// Creates a mail header using the specified server id, date received and size
        /// </summary>
        /// <param name="uid">Id of the email on the server</param>
        /// <param name="dateReceived">Date the email was received</param>
        /// <param name="size">Size of the email</param>
        public MailHeader( string uid, DateTime dateReceived, long size )
        {
            this.Uid = uid;
            this.DateReceived = dateReceived;
            this.Size = size;
            // Only this constructor creates the EmailFiles list; the blank constructor and the
            // other two leave it null, so callers adding files must check for null or assign a
            // list first.
            this.EmailFiles = new List< String >();
        }

        /// <summary>
        /// Creates a mail header out of a mail message
        /// </summary>
        /// <param name="mailMessage"></param>
        public MailHeader( IMailMessage mailMessage )
        {
            // UidOnServer is an object, so the id text is whatever its ToString gives, and a null
            // server id throws here.
            this.Uid = mailMessage.UidOnServer.ToString();
            this.DateReceived = mailMessage.Date;
            this.Size = mailMessage.SizeOnServer;
        }

        /// <summary>
        /// Creates a mail header out of an email envelope
        /// </summary>
        /// <param name="envelope"></param>
        internal MailHeader( Envelope envelope )
        {
            this.Uid = envelope.Uid.ToString( CultureInfo.InvariantCulture );
            // The envelope's received date takes priority; it falls back to the envelope's Date
            // only when the received date is DateTime.MinValue, which means it was not filled in.
            this.DateReceived = envelope.DateReceived == DateTime.MinValue ? envelope.Date : envelope.DateReceived;
            this.Size = envelope.Size;
        }

        /// <summary>
        /// Local file location where the downloaded email is
        /// </summary>
        public IList< string > EmailFiles
        {
            get { return this.emailFiles; }
            set { this.emailFiles = value; }
        }

        /// <summary>
        /// Date the email was received
        /// </summary>
        public DateTime DateReceived
        {
            get { return this.dateReceived; }
            set { this.dateReceived = value; }
        }

        /// <summary>
        /// Id of the email on the server
        /// </summary>
        public string Uid
        {
            get { return this.uid; }
            set { this.uid = value; }
        }

        /// <summary>
        /// Size of the email
        /// </summary>
        public long Size
        {
            get { return this.size; }
            set { this.size = value; }
        }

        #region Interface: IEquatable< MailHeader >

        /// <summary>
        /// Determines whether two MailHeader object have the same value. 
        /// </summary>
        /// <param name="other">A <see cref="MailHeader"/>.</param>
        /// <returns>true if the two MailHeader objects are the same; otherwise, false.</returns>
        public bool Equals( MailHeader other )
        {
            if ( (object) other == (object) this )
            {
                return true;
            }

            if ( other == null )
            {
                return false;
            }

            // Equality covers all four fields. EmailFiles is compared through
            // Utilities.IsListEqual, so two headers holding separate lists can still count as
            // equal.
            return this.DateReceived.Equals( other.DateReceived ) &&
                   Utilities.IsListEqual( this.EmailFiles, other.EmailFiles ) &&
                   this.Size == other.Size &&
                   string.Equals( this.Uid, other.Uid );
        }

        /// <summary>
        /// Determines whether two objects have the same value.
        /// </summary>
        /// <param name="obj">Object to be compared.</param>
        /// <returns>true if the two objects are the same; otherwise, false.</returns>
        public override bool Equals( object obj )
        {
            if ( obj == (object) this )
            {
                return true;
            }

            if ( obj == null )
            {
                return false;
            }

            if ( obj.GetType() != this.GetType() )
            {
                return false;
            }

            return this.Equals( (MailHeader) obj );
        }

        /// <summary>
        /// Returns the hash code for this MailHeader.
        /// Returns a 32-bit signed integer hash code.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            var hashCode = this.DateReceived.GetHashCode();

            // Equals compares list contents, so the hash takes the list's count, not its identity.
            hashCode = hashCode * 397 ^ ( this.EmailFiles != null ? this.EmailFiles.Count : 0 );
            hashCode = hashCode * 397 ^ this.Size.GetHashCode();
            // Each step multiplies by 397 and XORs in the next field, so the same values in a
            // different field order give a different hash. A null list or null Uid adds 0.
            hashCode = hashCode * 397 ^ ( this.Uid != null ? this.Uid.GetHashCode() : 0 );

            return hashCode;
        }

        /// <summary>
        /// Determines whether two MailHeader object have the same value.
        /// </summary>
        public static bool operator ==( MailHeader obj1, MailHeader obj2 )
        {
            // ReferenceEquals is used instead of == because == would call this overload again and
            // recurse without end.
            if ( ReferenceEquals( obj1, obj2 ) )
            {
                return true;
            }

            if ( ReferenceEquals( obj1, null ) || ReferenceEquals( obj2, null ) )
            {
                return false;
            }

            return obj1.Equals( obj2 );
        }

        /// <summary>
        /// Determines whether two MailHeader object have different values.
        /// </summary>
        public static bool operator !=( MailHeader obj1, MailHeader obj2 )
        {
            return !( obj1 == obj2 );
        }

        /// <summary>
        /// Determines whether two MailHeader object have the same value.
        /// </summary>
        public static bool operator ==( MailHeader obj1, object obj2 )
        {
            if ( ReferenceEquals( obj1, obj2 ) )
            {
                return true;
            }

            if ( ReferenceEquals( obj1, null ) || ReferenceEquals( obj2, null ) )
            {
                return false;
            }

            // This goes to Equals(object), so an argument of any type other than MailHeader
            // compares unequal instead of throwing.
            return obj1.Equals( obj2 );
        }

        /// <summary>
        /// Determines whether two MailHeader object have different values.
        /// </summary>
        public static bool operator !=( MailHeader obj1, object obj2 )
        {
            return !( obj1 == obj2 );
        }

        /// <summary>
        /// Determines whether two MailHeader object have the same value.
        /// </summary>
        public static bool operator ==( object obj1, MailHeader obj2 )
        {
            if ( ReferenceEquals( obj1, obj2 ) )
            {
                return true;
            }

            if ( ReferenceEquals( obj1, null ) || ReferenceEquals( obj2, null ) )
            {
                return false;
            }

            // The comparison is delegated to the MailHeader side, since obj1 may be any type.
            return obj2.Equals( obj1 );
        }

        /// <summary>
        /// Determines whether two MailHeader object have different values.
        /// </summary>
        public static bool operator !=( object obj1, MailHeader obj2 )
        {
            return !( obj1 == obj2 );
        }

        #endregion
    }
}
