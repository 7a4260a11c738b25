/*
 * Writes each message to two places: the host log resolved from PluginDIController at
 * construction, and a Serilog logger built for that one message. For each message, the Serilog
 * pipeline reads IPluginConfig and IEtiquetteConfig from ConfigDIController. With
 * EnableAdvancedLogging off it has no sinks, so only the host log receives the message. With it
 * on, each event gets project, source, release, module and server properties and goes to an HTTP
 * sink and a Sentry sink.
 */
using System;
using Ninject;
using NinjectKernel;
using Resto.Front.Api;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using ConfigManager;
using ConfigManager.Models;

namespace LogManager
{
    class Logger: ILogger
    {
        private const string ProjectPropertyName = "project";
        private const string SourcePropertyName = "source";
        private const string ReleasePropertyName = "release";
        private const string ReleaseTypePropertyName = "release_type";
        private const string ModuleNamePropertyName = "module_name";

        private const string EtiquetteServerPropertyName = "Etiquette.server";


        private readonly Resto.Front.Api.ILog IikoLogger;
        public string ModuleName { get; set; }

        public Logger()
        {
            // This is resolved once here, so the plugin kernel must already bind this log when a
            // Logger is created; Ninject throws if it cannot resolve it.
            this.IikoLogger = PluginDIController.Kernel.Get<Resto.Front.Api.ILog>();
        }

        public void Info(string message)
        {
            this.IikoLogger.Info(message);
            // Disposing the per-message logger also disposes its sinks, so none of them outlives
            // the call.
            using (var logger = GetSerilogLogger())
            {
                logger.Information(message);
            }
        }

        public void Warning(string message)
        {
            this.IikoLogger.Warn(message);
            using (var logger = GetSerilogLogger())
            {
                logger.Warning(message);
            }
        }

        public void Error(string message)
        {
            this.IikoLogger.Error(message);
            using (var logger = GetSerilogLogger())
            {
                logger.Error(message);
            }
        }

        public void Error(Exception ex, string message)
        {
            // The host log takes the message first and the exception second, while Serilog takes
            // the exception first.
            this.IikoLogger.Error(message, ex);
            using (var logger = GetSerilogLogger())
            {
                logger.Error(ex, message);
            }
        }

        /// <summary>
        /// Builds a new logger on every call, so a change to EnableAdvancedLogging or Server
        /// takes effect on the next message. The cost is one sink setup per message.
        /// </summary>
        private Serilog.Core.Logger GetSerilogLogger()
        {
            var logConfiguration = new LoggerConfiguration();
            // Both configs are resolved for every message, so changed values are picked up without
            // creating a new Logger.
            var localConfig = ConfigDIController.Kernel.Get<IPluginConfig>();
            var EtiquetteConfig = ConfigDIController.Kernel.Get<IEtiquetteConfig>();

            // When this is off, no sink is added and CreateLogger returns a logger that discards
            // every event.
            if (localConfig.EnableAdvancedLogging)
            {
                logConfiguration.Enrich.WithProperty(ProjectPropertyName, "iiko-Etiquette")
                    .Enrich.WithProperty(SourcePropertyName, "plugin")
                    .Enrich.WithProperty(ReleasePropertyName, "1.1.0.496113598")
                    .Enrich.WithProperty(ReleaseTypePropertyName, "dev")
                    .Enrich.WithProperty(ModuleNamePropertyName, this.ModuleName)
                    .Enrich.WithProperty(EtiquetteServerPropertyName, EtiquetteConfig.Server)
                    .WriteTo.Http(@"https://logs.example", queueLimitBytes: null)
                    .WriteTo.Sentry(o =>
                    {
                        o.Dsn = "https://PUBLIC_KEY@sentry.example/PROJECT_ID";
                        o.SendDefaultPii = true;
                        o.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                        o.Environment = "dev";
                        o.Release = "1.1.0.496113598";
                        // With both minimums at Warning, Info calls reach only the HTTP sink.
                        // Warning and Error calls also become Sentry events, so Warning("x")
                        // yields one HTTP record and one Sentry event.
                        o.MinimumBreadcrumbLevel = LogEventLevel.Warning;
                        o.MinimumEventLevel = LogEventLevel.Warning;
                        o.DefaultTags.Add(ProjectPropertyName, "iiko-Etiquette");
                        o.DefaultTags.Add(SourcePropertyName, "plugin");
                        o.DefaultTags.Add(ReleasePropertyName, "1.1.0.496113598");
                        o.DefaultTags.Add(ReleaseTypePropertyName, "dev");
                        // These tags repeat the enrichment properties, so Sentry events carry the
                        // same module and server values as the HTTP records.
                        o.DefaultTags.Add(ModuleNamePropertyName, this.ModuleName);
                        o.DefaultTags.Add(EtiquetteServerPropertyName, EtiquetteConfig.Server);
                    });
            }

            return logConfiguration.CreateLogger();
        }
    }
}
