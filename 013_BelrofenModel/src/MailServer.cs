using MailKit.Security;

namespace Belrofen.Model
{
    /// <summary>
    /// SMTP server used to send notification mails.
    /// </summary>
    public class MailServer
    {
        public string Host { get; set; }

        public int? Port { get; set; }

        public SecureSocketOptions SecureSocketOptions { get; set; } = SecureSocketOptions.Auto;
    }
}
