// Stand-in for the MailBee.NET component, which no registry here serves: its POP3 client, handing
// on to MailKit.
namespace MailBee.Pop3Mail
{
    /// <summary>
    /// POP3 client
    /// </summary>
    public class Pop3
    {
    }
}
