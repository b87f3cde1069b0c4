/*
 * Builds a MIME message from checked recipients, sender, subject and body, then sends it over SMTP
 * and returns it. Send validates the inputs and fills in the addresses. BuildBody adds a text
 * part, an HTML part when the body contains "<html", and any linked inline images. SendMessage
 * then connects, authenticates and sends using the settable MailClient, MailServer and
 * Credentials. Send failures are logged and rethrown.
 */
namespace Belrofen.Common.Mail
{
    using MailKit.Security;

    using MimeKit;
    using Model;
    using Serilog;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    public class SendMail
    {
        /// <summary>
        /// If this is null, SendMessage creates a new SmtpClient for each send; either way the
        /// client is disposed after one send.
        /// </summary>
        public MailKit.Net.Smtp.ISmtpClient MailClient { get; set; }
        /// <summary>
        /// When this is null no connect call is made, so sending relies on the client already being
        /// connected.
        /// </summary>
        public MailServer MailServer { get; set; }
        public ICredentials Credentials { get; set; }

        public async Task<MimeMessage> Send(IEnumerable<NameEmail> to, NameEmail from, string subject, string bodyContent, IEnumerable<string> inlineImages = null, CancellationToken token = default)
        {
            // Rejects a null recipient sequence as well as an empty one, because the
            // null-conditional makes null read as false.
            if (!(to?.Any() ?? false))
            {
                throw new ArgumentException("no recipients defined", nameof(to));
            }

            if (string.IsNullOrEmpty(from?.Email))
            {
                throw new ArgumentException("no sender defined", nameof(from));
            }

            if (string.IsNullOrEmpty(subject))
            {
                throw new ArgumentException("no subject defined", nameof(subject));
            }

            if (string.IsNullOrEmpty(bodyContent))
            {
                throw new ArgumentException("no body content defined", nameof(bodyContent));
            }

            Log.Information("Sending mail with subject '{Subject}', to: '{@Recipients}', from: '{Sender}'", subject, to, from.Email);

            var message = new MimeMessage();
            foreach (var nameEmail in to)
            {
                message.To.Add(new MailboxAddress(nameEmail.Name, nameEmail.Email));
            }

            message.From.Add(new MailboxAddress(from.Name, from.Email));

            message.Subject = subject;
            message.Body = BuildBody(bodyContent, inlineImages);

            await SendMessage(message, token).ConfigureAwait(false);
            return message;
        }

        private static MimeEntity BuildBody(string bodyContent, IEnumerable<string> inlineImages = null)
        {
            var bodyBuilder = new BodyBuilder();
            // This is a case-insensitive substring test: "<HTML>" counts, but an HTML fragment
            // with no html tag is sent only as plain text.
            var isHtml = bodyContent.Contains(@"<html", StringComparison.InvariantCultureIgnoreCase);
            // For HTML bodies the text part is a converted copy, so mail clients without HTML
            // support still get readable content.
            bodyBuilder.TextBody = isHtml ? GetPlainTextContentFromHtml(bodyContent) : bodyContent;
            if (inlineImages != null && inlineImages.Any())
            {
                foreach (var imageFileName in inlineImages)
                {
                    var resource = bodyBuilder.LinkedResources.Add(imageFileName);
                    // The content id is the lowercased file name, so for a file C:\img\Logo.PNG
                    // the HTML must reference cid:logo.png.
                    resource.ContentId = Path.GetFileName(imageFileName).ToLowerInvariant();
                }
            }

            if (isHtml)
            {
                bodyBuilder.HtmlBody = bodyContent;
            }

            return bodyBuilder.ToMessageBody();
        }

        private static string GetPlainTextContentFromHtml(string bodyContent)
        {
            return new HtmlToTextConverter.HtmlToText().Convert(bodyContent).Trim();
        }

        private async Task SendMessage(MimeMessage message, CancellationToken token)
        {
            try
            {
                using var client = MailClient ?? new MailKit.Net.Smtp.SmtpClient();
                {
                    if (MailServer != null)
                    {
						// A null Port becomes 0, which MailKit treats as using the default port
						// for the given socket options.
						await client.ConnectAsync(MailServer.Host, MailServer.Port ?? 0, MailServer.SecureSocketOptions, token).ConfigureAwait(false);
					}

                    if (Credentials != null)
                    {
                        await client.AuthenticateAsync(Credentials, token).ConfigureAwait(false);
                    }

                    await client.SendAsync(message, token).ConfigureAwait(false);
                    await client.DisconnectAsync(true, token).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // The error is logged here with the recipients, then rethrown so the caller still
                // sees the failure.
                Log.Error(ex, "Error sending mail: Subject: '{Subject}', To: {@Recipients}", message.Subject, message.To);
                throw;
            }
        }
    }
}
