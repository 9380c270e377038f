/*
 * Logs each move to the payment screen with the order id and sum until disposed; at Information
 * level this is written only when extended logging is enabled.
 */
using System;
using Log = Serilog.Log;

namespace Plugin.NewPay.App.Handlers.IikoNotifications
{
    /// <summary>
    /// Визуализатор навигации: журналирует переходы iikoFront на экран оплаты
    /// </summary>
    public sealed class NavigatingScreenEventsHandler : IDisposable
    {
        private readonly IDisposable _subscription;

        public NavigatingScreenEventsHandler()
        {
            _subscription = PluginContext.Notifications.NavigatingToPaymentScreen.Subscribe(order =>
                Log.Information("Переход на экран оплаты заказа {OrderId} на сумму {ResultSum}", order.Id, order.ResultSum));
        }

        public void Dispose()
        {
            _subscription.Dispose();
        }
    }
}
