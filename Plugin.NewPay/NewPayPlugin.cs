/*
 * Entry object created by iikoFront. It configures the Serilog logger, starts the plugin through
 * Main.Run with a stack for disposables, and tears everything down in reverse order.
 */
using System;
using System.Collections.Generic;
using Plugin.Extension;
using Resto.Front.Api;
using Serilog;
using Serilog.Events;

namespace Plugin.NewPay
{
    /// <summary>
    /// Точка входа плагина, создаётся iikoFront
    /// </summary>
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class NewPayPlugin : IFrontPlugin
    {
        private readonly Stack<IDisposable> _subscriptions = new Stack<IDisposable>();

        public NewPayPlugin()
        {
            // The logger is set before Main.Run, so anything logged from there already goes to the
            // iiko sink; extended logging lowers the minimum level from Warning to Information.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Is(PluginContext.PluginConfig.IsEnabledExtendedLogging ? LogEventLevel.Information : LogEventLevel.Warning)
                .WriteTo.IikoSink()
                .CreateLogger();
            Main.Run(_subscriptions);
        }

        public void Dispose()
        {
            // Entries are disposed last-in-first-out, null entries are skipped, and only then does
            // Main.Stop run.
            while (_subscriptions.Count > 0)
                _subscriptions.Pop()?.Dispose();
            Main.Stop();
        }
    }
}
