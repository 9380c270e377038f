/*
 * Cashier popup that starts a NewPay sale as soon as it is built, shows the sale's QR code and
 * ends with one of three callbacks: paid, manually confirmed or cancelled. The background Pay call
 * publishes the sale through PaymentState, which drives the text and image here, and its result
 * picks the callback. Closing the window cancels the polling, drops the subscription and reports
 * false to RxWindowStatus; the guest popup closes on that value.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Plugin.NewPay.App.Helpers;
using Plugin.NewPay.App.Processors.Handlers.NewPayHandlers;
using Plugin.NewPay.App.Processors.State;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.UI;

namespace Plugin.NewPay.App.Wpf.Views
{
    /// <summary>
    /// Попап кассира: QR-код продажи NewPay и ожидание оплаты
    /// </summary>
    public sealed class WaitPaymentPopupView : Window
    {
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private bool _done;

        /// <summary>
        /// Only sum and the three callbacks are used; the other arguments are accepted and ignored.
        /// </summary>
        public static Window Generator(IOrder order, decimal sum, IPointOfSale pointOfSale, IOperationService operationService,
            IViewManager viewManager, Action onCancel, Action<decimal, string> onPaid, Action<decimal, string> onManualPaid)
        {
            return new WaitPaymentPopupView(sum, onCancel, onPaid, onManualPaid);
        }

        private WaitPaymentPopupView(decimal sum, Action onCancel, Action<decimal, string> onPaid, Action<decimal, string> onManualPaid)
        {
            Title = "NewPay";
            Width = 400;
            SizeToContent = SizeToContent.Height;
            Topmost = true;
            var state = new TextBlock { Margin = new Thickness(10), HorizontalAlignment = HorizontalAlignment.Center };
            var qr = new Image { Width = 300, Height = 300 };
            var manual = new Button { Content = "Подтвердить вручную", Margin = new Thickness(10), Visibility = PluginContext.NewPayConfig.ManualPayment ? Visibility.Visible : Visibility.Collapsed };
            var cancel = new Button { Content = "Отмена", Margin = new Thickness(10) };
            Content = new StackPanel { Children = { state, qr, manual, cancel } };

            var subscription = PaymentState.Sale.Subscribe(sale => Dispatcher.BeginInvoke(new Action(() =>
            {
                state.Text = sale is null ? "Пожалуйста, подождите" : $"Оплата {sum:0.00} по QR-коду NewPay";
                qr.Source = QrCode.Create(sale?.QrLink);
            })));
            // Manual confirmation passes the token of the sale on display, or null if no sale has
            // been published yet.
            manual.Click += (sender, args) => Finish(() => onManualPaid(sum, PaymentState.Sale.Value?.SaleToken));
            cancel.Click += (sender, args) => Finish(onCancel);
            Closed += (sender, args) =>
            {
                _cancellation.Cancel();
                subscription.Dispose();
                RxWindowStatus.ChangeState(false);
            };

            // Client and lifetime are read once here, so the whole poll runs against these values.
            var client = PluginContext.PaymentClient;
            var lifetime = PluginContext.NewPayConfig.PayLifetimeInSecond;
            Task.Run(() => NewPayPaymentHandler.Pay(client, sum, lifetime, _cancellation.Token))
                .ContinueWith(task => Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Pay returns null for a failed sale, a timeout or a cancellation, and all
                    // three end as a cancel. This code runs on the UI thread, like the button
                    // handlers.
                    if (task.Result is null)
                        Finish(onCancel);
                    else
                        Finish(() => onPaid(sum, task.Result));
                })));
        }

        /// <summary>
        /// Every caller runs on the UI thread, so the _done flag alone limits the window to a
        /// single callback. Close then raises Closed, which cancels a Pay loop that is still
        /// running.
        /// </summary>
        private void Finish(Action callback)
        {
            if (_done)
                return;
            _done = true;
            callback();
            Close();
        }
    }
}
