/*
 * Drives the plugin through TestHost command lines such as order, collect, silent, pay and
 * navigate, and checks the text log each run returns; the log builds up over a host's lifetime, so
 * later asserts also see earlier output.
 */
using Xunit;

namespace Plugin.NewPay.Tests
{
    public class ProcessorTests
    {
        [Fact]
        public void Navigate_LogsOrderSum()
        {
            using (var host = new TestHost())
                Assert.Contains("на сумму 150", host.Run("order 150", "navigate"));
        }

        [Fact]
        public void CollectData_SetsUnpaidDataOnce_RefusesPaidOrder()
        {
            using (var host = new TestHost())
            {
                var collected = host.Run("order 100", "collect");
                Assert.Contains("> ok | custom data: {", collected);
                Assert.Contains("\"IsPaid\": false", collected);
                // A second collect on the same order is refused because the unpaid data from the
                // first collect is still there.
                Assert.Contains("> PaymentActionFailedException: В заказе уже содержится не проведенный платеж данного типа.", host.Run("collect"));
                // An order with sum 0 counts as fully covered, so collect is refused.
                Assert.Contains("> PaymentActionFailedException: Заказ уже полностью покрыт платежами.", host.Run("order 0", "collect"));
            }
        }

        [Fact]
        public void CanPaySilently_OnlyWhenPaid()
        {
            using (var host = new TestHost())
            {
                Assert.Contains("> False |", host.Run("order 100", "collect", "silent"));
                Assert.Contains("> True |", host.Run("return 0 TOKEN", "silent"));
            }
        }

        [Fact]
        public void Pay_PopupFailure_CancelsAndKeepsUnpaid()
        {
            using (var host = new TestHost())
                {
                var log = host.Run("order 100", "collect", "pay 100");
                Assert.Contains("> PaymentActionCancelledException:", log);
                // The log must end with the custom data line, so after the cancelled pay the
                // stored data still reads unpaid with ResultSum 0.
                Assert.EndsWith("{\"IsPaid\":false,\"IsOffline\":false,\"SaleToken\":null,\"ResultSum\":0.0}" + System.Environment.NewLine, log);
            }
        }
    }
}
