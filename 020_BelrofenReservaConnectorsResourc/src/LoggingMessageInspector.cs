/*
 * Logs each outgoing SOAP request and its reply as XML through a Serilog logger, linking the two
 * by a fresh GUID. BeforeSendRequest returns the GUID, and WCF passes it back to AfterReceiveReply
 * as correlationState. A message can be read only once, so each hook buffers it, reads one copy
 * and puts a fresh copy back through the ref parameter. Request elements with "Password" in their
 * names are masked before logging.
 */
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Xml;
using Serilog.Core;

namespace Belrofen.Reserva.Connectors.ResourceScheduler
{

    public class LoggingMessageInspector : IClientMessageInspector
    {
        public LoggingMessageInspector(Logger logger)
        {
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Serilog.Core.Logger Logger { get; }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            // Reading the reply consumes it, so a new copy from the buffer replaces it for the
            // caller.
            using (var buffer = reply.CreateBufferedCopy(int.MaxValue))
            {
                var xd = GetDocument(buffer.CreateMessage());
                Logger.Information($"{correlationState} - {xd.OuterXml}");
                reply = buffer.CreateMessage();
            }
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            using (var buffer = request.CreateBufferedCopy(int.MaxValue))
            {
                var correlation = Guid.NewGuid().ToString();
                var xd = GetDocument(buffer.CreateMessage());
                RedactSecrets(xd);
                Logger.Information(correlation + " - " + xd.OuterXml);
                request = buffer.CreateMessage();
                return correlation;
            }
        }

        /// <summary>
        /// Matches on local name, case-insensitively, so "UserPassword" or "password" is masked.
        /// The list is copied first so the live node list is not changed during the loop.
        /// </summary>
        private static void RedactSecrets(XmlDocument xd)
        {
            var secrets = xd.GetElementsByTagName("*").OfType<XmlElement>()
                .Where(e => e.LocalName.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0)
                .ToList();
            foreach (var element in secrets)
            {
                element.InnerText = "***";
            }
        }

        /// <summary>
        /// The message is written through an XmlWriter into memory, flushed and rewound to position
        /// zero, and only then loaded, because loading without the rewind would read from the end
        /// of the stream.
        /// </summary>
        private XmlDocument GetDocument(Message request)
        {
            var xd = new XmlDocument();
            using (var ms = new MemoryStream())
            {
                var xw = XmlWriter.Create(ms);
                request.WriteMessage(xw);
                xw.Flush();
                ms.Position = 0;
                xd.Load(ms);
            }
            return xd;
        }
    }
}
