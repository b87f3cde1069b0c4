// Stand-in for the SerilogTimings package (Operation), which the package source does not serve:
// the members the worker calls, timing an operation and writing its outcome through Serilog.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Serilog;
using Serilog.Events;

namespace SerilogTimings
{
    /// <summary>
    /// A timed operation: begun with a message template, ended by Complete, Abandon or Dispose.
    /// </summary>
    public class Operation : IDisposable
    {
        private readonly ILogger _logger;
        private readonly string _messageTemplate;
        private readonly object[] _args;
        private readonly Stopwatch _stopwatch;
        private readonly List<KeyValuePair<string, object>> _properties = new();
        private bool _ended;

        private Operation(ILogger logger, string messageTemplate, object[] args)
        {
            _logger = logger;
            _messageTemplate = messageTemplate;
            _args = args ?? Array.Empty<object>();
            _stopwatch = Stopwatch.StartNew();
        }

        /// <summary>
        /// Begins timing an operation described by the message template and its arguments.
        /// </summary>
        public static Operation Begin(string messageTemplate, params object[] args)
        {
            return new Operation(Log.Logger, messageTemplate, args);
        }

        /// <summary>
        /// Adds a property to the event written when the operation ends.
        /// </summary>
        public Operation EnrichWith(string propertyName, object value)
        {
            _properties.Add(new KeyValuePair<string, object>(propertyName, value));
            return this;
        }

        /// <summary>
        /// Ends the operation as completed, at Information level.
        /// </summary>
        public void Complete()
        {
            Write(LogEventLevel.Information, "completed");
        }

        /// <summary>
        /// Ends the operation as abandoned, at Warning level.
        /// </summary>
        public void Abandon()
        {
            Write(LogEventLevel.Warning, "abandoned");
        }

        /// <summary>
        /// An operation neither completed nor abandoned is written as abandoned.
        /// </summary>
        public void Dispose()
        {
            Abandon();
        }

        private void Write(LogEventLevel level, string outcome)
        {
            if (_ended)
                return;

            _ended = true;
            _stopwatch.Stop();

            var logger = _logger;
            foreach (var property in _properties)
            {
                logger = logger.ForContext(property.Key, property.Value);
            }

            logger.Write(level, _messageTemplate + " {Outcome} in {Elapsed:0.0} ms",
                _args.Concat(new object[] { outcome, _stopwatch.Elapsed.TotalMilliseconds }).ToArray());
        }
    }
}
