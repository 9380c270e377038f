/*
 * Forwards Serilog events to the iiko front plugin log by rendering each message with the stored
 * format provider and picking a log method by level. Error goes to Error, with the exception
 * attached when one is present, and Information goes to Info.
 */
using System;
using Resto.Front.Api;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.Extension.LogEventSinks
{
    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        public IikoSink(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage(_formatProvider);
            var logLevel = logEvent.Level;

            if (logLevel == LogEventLevel.Error)
            {
                if (logEvent.Exception != null)
                {
                    PluginContext.Log.Error(message, logEvent.Exception);
                }
                else
                {
                    PluginContext.Log.Error(message);
                }
            }
            else if (logLevel == LogEventLevel.Information)
            {
                PluginContext.Log.Info(message);
            }
            else
            {
                // Every other level (Verbose, Debug, Warning and Fatal) lands here, so Fatal
                // events are logged as warnings.
                PluginContext.Log.Warn(message);
            }
        }
    }
}
