// Stand-in for the MailBee.NET component, which no registry here serves: its POP3 client, handing
// on to MailKit.
using System;
using System.Collections.Generic;
using System.Linq;
using MailBee.Mime;
using MailKit.Net.Pop3;
using MailKit.Security;
using MimeKit;

namespace MailBee
{
    /// <summary>
    /// SASL methods take the bits from 4 up, in SaslMechanisms' order
    /// </summary>
    [Flags]
    public enum AuthenticationMethods
    {
        None = 0,
        Regular = 1,
        Apop = 2
    }
}

namespace MailBee.Pop3Mail
{
    public class Pop3 : MailClient
    {
        private static readonly string[] SaslMechanisms =
            { null, "LOGIN", "PLAIN", "CRAM-MD5", "DIGEST-MD5", "NTLM", "MSN", "GSSAPI", "XOAUTH", "XOAUTH2" };

        public Pop3() : base( new Pop3Client() )
        {
        }

        private Pop3Client Client
        {
            get { return (Pop3Client) this.Service; }
        }

        public AuthenticationMethods GetSupportedAuthMethods()
        {
            var methods = ( this.Client.Capabilities.HasFlag( Pop3Capabilities.User ) ? AuthenticationMethods.Regular : 0 ) |
                          ( this.Client.Capabilities.HasFlag( Pop3Capabilities.Apop ) ? AuthenticationMethods.Apop : 0 );
            return this.Client.AuthenticationMechanisms.Aggregate( methods, ( all, mechanism ) => all | Sasl( mechanism ) );
        }

        public bool Login( string username, string password, AuthenticationMethods methods )
        {
            return this.Run( () =>
            {
                methods &= this.GetSupportedAuthMethods();
                if ( methods == 0 )
                {
                    throw new AuthenticationException( "The server offers none of the login methods asked for" );
                }

                this.Client.AuthenticationMechanisms.RemoveWhere( mechanism => ( Sasl( mechanism ) & methods ) == 0 );
                if ( !methods.HasFlag( AuthenticationMethods.Apop ) )
                {
                    this.Client.Capabilities &= ~Pop3Capabilities.Apop;
                }

                this.Client.Authenticate( username, password );
            } );
        }

        public string[] GetMessageUids()
        {
            return this.Run( () => this.Client.GetMessageUids().ToArray() );
        }

        public List<MailMessage> DownloadMessages( int startIndex, int count, bool headersOnly )
        {
            return this.Run( () =>
            {
                var uids = this.Client.GetMessageUids();
                var sizes = this.Client.GetMessageSizes();
                return Enumerable.Range( startIndex - 1, count ).Select( i => new MailMessage(
                    headersOnly ? new MimeMessage( this.Client.GetMessageHeaders( i ) ) : this.Client.GetMessage( i ) ) { UidOnServer = uids[ i ], SizeOnServer = sizes[ i ] } ).ToList();
            } );
        }

        public bool DeleteMessages( int startIndex, int count )
        {
            return this.Run( () => this.Client.DeleteMessages( startIndex - 1, count ) );
        }

        private static AuthenticationMethods Sasl( string mechanism )
        {
            var bit = Array.IndexOf( SaslMechanisms, mechanism );
            return bit < 0 ? 0 : (AuthenticationMethods) ( 4 << bit );
        }
    }
}
