/*
 * Integration tests that run the plugin code against the in-memory NewPay stub server. xUnit
 * builds a new instance for each test, so each test gets its own server on a free port and its own
 * TestHost pointed at it. Disposing the server inside a test simulates NewPay being unreachable.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using Plugin.NewPay.App.Processors.Handlers.NewPayHandlers;
using Plugin.NewPay.App.Processors.State;
using Xunit;

namespace Plugin.NewPay.Tests
{
    /// <summary>
    /// Клиент NewPay плагина против стенда сервера NewPay
    /// </summary>
    public sealed class NewPayTests : IDisposable
    {
        private readonly NewPayServer.Server _server;
        private readonly TestHost _host;

        public NewPayTests()
        {
            var port = TestHost.FreePort();
            _server = new NewPayServer.Server(port);
            _host = new TestHost($"http://127.0.0.1:{port}/");
        }

        public void Dispose()
        {
            _host.Dispose();
            _server.Dispose();
        }

        private string PaidSale()
        {
            // Registering first gives the client a POS key, which the stub needs before it accepts
            // a sale; fetching the QR link is what makes the stub mark the sale paid.
            _host.Run("button");
            var sale = PluginContext.PaymentClient.Sale(100);
            new WebClient().DownloadString(sale.QrLink);
            return sale.SaleToken;
        }

        [Fact]
        public void Button_RegistersPosAndSavesKey_NothingSavedWithoutServer()
        {
            Assert.Contains("[NewPay] Касса зарегистрирована в NewPay.", _host.Run("button"));
            var key = File.ReadAllText(Path.Combine(_host.Configs, "pos_fps.key"));
            Assert.Equal(key, PluginContext.NewPayConfig.PosKey);

            File.Delete(Path.Combine(_host.Configs, "pos_fps.key"));
            _server.Dispose();
            Assert.Contains("[NewPay] Не удалось зарегистрировать кассу в NewPay.", _host.Run("button"));
            Assert.False(File.Exists(Path.Combine(_host.Configs, "pos_fps.key")));
        }

        [Fact]
        public void Return_RefundsOnce_UnknownNotFound_NoDataOrServerFails()
        {
            Assert.Contains("> PaymentActionFailedException", _host.Run("order 100", "return 100"));
            var saleToken = PaidSale();
            Assert.Contains("INFO Возврат средств:", _host.Run("return 100 " + saleToken));
            // The second return of the same sale hits the stub's already-refunded branch.
            Assert.Contains("INFO Операция уже в статусе возврата.", _host.Run("return 100 " + saleToken));
            Assert.Contains("INFO Операция не найдена.", _host.Run("return 100 unknown"));
            _server.Dispose();
            Assert.Contains("> PaymentActionFailedException: Нет доступа к NewPay.", _host.Run("return 100 " + saleToken));
        }

        [Fact]
        public void Flow_PaidEndsWithToken_UnpaidTimesOut_CancelledStops()
        {
            _host.Run("button");
            string published = null, paid;
            using (PaymentState.Sale.Subscribe(sale =>
            {
                // The BehaviorSubject first replays null, and later values must not trigger
                // another payment, so only the first published sale is paid.
                if (sale == null || published != null)
                    return;
                published = sale.SaleToken;
                new WebClient().DownloadString(sale.QrLink);
            }))
            {
                paid = NewPayPaymentHandler.Pay(PluginContext.PaymentClient, 100, 60, CancellationToken.None);
            }
            Assert.NotNull(paid);
            Assert.Equal(published, paid);

            // With a one-second lifetime, the first wait takes one second and one status poll
            // still sees Created; by then the deadline has passed, so Pay returns null.
            Assert.Null(NewPayPaymentHandler.Pay(PluginContext.PaymentClient, 100, 1, CancellationToken.None));
            var started = DateTime.UtcNow;
            // An already-cancelled token makes the first WaitOne return true at once, so the loop
            // ends without polling, although the sale is still created.
            Assert.Null(NewPayPaymentHandler.Pay(PluginContext.PaymentClient, 100, 60, new CancellationToken(true)));
            Assert.True(DateTime.UtcNow - started < TimeSpan.FromSeconds(10));
        }
    }
}
