using System;
using System.Threading;
using Clients.NewPay.Enums;
using Clients.NewPay.Payment;
using Plugin.NewPay.App.Processors.State;
using Log = Serilog.Log;

namespace Plugin.NewPay.App.Processors.Handlers.NewPayHandlers
{
    /// <summary>
    /// Ход оплаты NewPay: продажа на сумму, её QR-ссылка в состояние, ожидание оплаты
    /// </summary>
    public static class NewPayPaymentHandler
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Токен оплаченной продажи; null, если она отменена, не оплачена за время жизни или NewPay недоступен
        /// </summary>
        public static string Pay(IPaymentClient client, decimal sum, int payLifetimeInSecond, CancellationToken cancellation)
        {
            var sale = client.Sale(sum);
            // A null response and an error code both end the flow before any QR code is published.
            if (sale?.Code != ResponseCode.Success)
            {
                Log.Error("Продажа NewPay не создана: {@SaleResponse}", sale);
                return null;
            }

            // Publishing the sale shows its QR code on both popups. The finally block clears it on
            // every outcome.
            PaymentState.Sale.OnNext(sale);
            try
            {
                var deadline = DateTime.UtcNow.AddSeconds(payLifetimeInSecond);
                // WaitOne returns true on cancellation, which ends the loop at once. Otherwise the
                // status is polled every second until the deadline. A lifetime of 0 or less skips
                // polling entirely.
                while (DateTime.UtcNow < deadline && !cancellation.WaitHandle.WaitOne(PollInterval))
                {
                    if (client.Status(sale.SaleToken)?.Status == SaleStatus.Paid)
                        return sale.SaleToken;
                }

                Log.Information("Продажа NewPay {SaleToken} не оплачена", sale.SaleToken);
                return null;
            }
            finally
            {
                PaymentState.Sale.OnNext(null);
            }
        }
    }
}
