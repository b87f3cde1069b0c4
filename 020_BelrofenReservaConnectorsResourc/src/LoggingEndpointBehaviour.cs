/*
 * Attaches one LoggingMessageInspector to a WCF client runtime, so each request and reply on that
 * endpoint passes through it. Only the client hook does anything; the dispatch, binding and
 * validation hooks are empty, so on a service endpoint it has no effect. The constructor rejects a
 * null inspector.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Serilog;
using Serilog.Core;

namespace Belrofen.Reserva.Connectors.ResourceScheduler
{
    public class LoggingEndpointBehaviour : IEndpointBehavior
    {
        public LoggingEndpointBehaviour(LoggingMessageInspector messageInspector)
        {
            MessageInspector = messageInspector ?? throw new ArgumentNullException(nameof(messageInspector));
        }

        public LoggingMessageInspector MessageInspector { get; }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint,
            ClientRuntime clientRuntime)
        {
            // Adding to the collection keeps any inspectors already registered.
            clientRuntime.ClientMessageInspectors.Add(MessageInspector);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint,
            EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
