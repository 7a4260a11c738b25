// Stand-in for the Sentry.Serilog package: a Serilog sink (WriteTo.Sentry) that hands log events
// to the Sentry SDK as Sentry events (at or above MinimumEventLevel) or breadcrumbs (at or above
// MinimumBreadcrumbLevel). Each sink owns its own SentryClient, flushed and disposed with the logger.
using System;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Debugging;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        /// <summary>Lowest level kept as a breadcrumb (attached to later events of the same sink).</summary>
        public LogEventLevel MinimumBreadcrumbLevel { get; set; } = LogEventLevel.Information;

        /// <summary>Lowest level sent to Sentry as an event.</summary>
        public LogEventLevel MinimumEventLevel { get; set; } = LogEventLevel.Error;
    }

    internal sealed class SentrySink : ILogEventSink, IDisposable
    {
        // Upper bound for flushing on dispose (ShutdownTimeout), so an unreachable Sentry host cannot hold the caller up.
        private static readonly TimeSpan MaxFlushTime = TimeSpan.FromSeconds(1);

        private readonly SentrySerilogOptions _options;
        private readonly SentryClient _client;
        private readonly Scope _scope;

        public SentrySink(SentrySerilogOptions options)
        {
            _options = options;
            // This stub cuts both timeouts to at most one second; the Sentry SDK itself uses
            // ShutdownTimeout and FlushTimeout as the options give them.
            if (options.ShutdownTimeout > MaxFlushTime) options.ShutdownTimeout = MaxFlushTime;
            if (options.FlushTimeout > MaxFlushTime) options.FlushTimeout = MaxFlushTime;
            try
            {
                // This stub gives each sink its own SentryClient and Scope, so breadcrumbs attach
                // only to that sink's events; the Sentry.Serilog package instead sends through the
                // SDK's shared hub.
                _client = new SentryClient(options);
                _scope = new Scope(options);
            }
            catch (Exception e)
            {
                // Missing or malformed DSN etc.: the sink stays silent instead of breaking logging.
                SelfLog.WriteLine("Sentry sink disabled: {0}", e);
                _client = null;
            }
        }

        public void Emit(LogEvent logEvent)
        {
            if (_client == null || logEvent == null) return;
            try
            {
                if (logEvent.Level >= _options.MinimumEventLevel)
                {
                    var evt = new SentryEvent(logEvent.Exception)
                    {
                        Level = ToSentryLevel(logEvent.Level),
                        Logger = GetSourceContext(logEvent),
                        Message = new SentryMessage
                        {
                            Message = logEvent.MessageTemplate.Text,
                            Formatted = logEvent.RenderMessage()
                        }
                    };
                    foreach (var property in logEvent.Properties)
                    {
                        if (property.Value is ScalarValue scalar)
                        {
                            evt.SetExtra(property.Key, scalar.Value);
                            var text = scalar.Value?.ToString();
                            if (!string.IsNullOrEmpty(text) && text.Length <= 200)
                                evt.SetTag(property.Key, text);
                        }
                        else
                        {
                            evt.SetExtra(property.Key, property.Value.ToString());
                        }
                    }
                    _client.CaptureEvent(evt, _scope);
                }
                else if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
                {
                    var data = logEvent.Exception == null
                        ? null
                        : new System.Collections.Generic.Dictionary<string, string>
                        {
                            { "exception_type", logEvent.Exception.GetType().FullName },
                            { "exception_message", logEvent.Exception.Message }
                        };
                    _scope.AddBreadcrumb(new Breadcrumb(
                        logEvent.RenderMessage(), null, data, GetSourceContext(logEvent),
                        ToBreadcrumbLevel(logEvent.Level)));
                }
            }
            catch (Exception e)
            {
                SelfLog.WriteLine("Sentry sink failed to emit an event: {0}", e);
            }
        }

        public void Dispose()
        {
            if (_client == null) return;
            try
            {
                // SentryClient.Dispose flushes queued events, waiting at most options.ShutdownTimeout.
                _client.Dispose();
            }
            catch (Exception e)
            {
                SelfLog.WriteLine("Sentry sink failed to flush/dispose: {0}", e);
            }
        }

        private static string GetSourceContext(LogEvent logEvent) =>
            logEvent.Properties.TryGetValue(Constants.SourceContextPropertyName, out var value) &&
            value is ScalarValue scalar ? scalar.Value?.ToString() : null;

        private static SentryLevel ToSentryLevel(LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Fatal: return SentryLevel.Fatal;
                case LogEventLevel.Error: return SentryLevel.Error;
                case LogEventLevel.Warning: return SentryLevel.Warning;
                case LogEventLevel.Information: return SentryLevel.Info;
                default: return SentryLevel.Debug;
            }
        }

        private static BreadcrumbLevel ToBreadcrumbLevel(LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Fatal: return BreadcrumbLevel.Fatal;
                case LogEventLevel.Error: return BreadcrumbLevel.Error;
                case LogEventLevel.Warning: return BreadcrumbLevel.Warning;
                case LogEventLevel.Information: return BreadcrumbLevel.Info;
                default: return BreadcrumbLevel.Debug;
            }
        }
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        /// <summary>Adds a sink that sends log events to Sentry.</summary>
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration,
            Action<SentrySerilogOptions> configureOptions)
        {
            if (loggerConfiguration == null) throw new ArgumentNullException(nameof(loggerConfiguration));
            var options = new SentrySerilogOptions();
            configureOptions?.Invoke(options);
            return loggerConfiguration.Sink(new SentrySink(options));
        }
    }
}
