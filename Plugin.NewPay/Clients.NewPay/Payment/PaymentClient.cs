/*
 * Sale, status and return calls built on NewPayClient.Post. Each sends an anonymous object
 * serialized under its property name (Sum or SaleToken) and returns null when NewPay is
 * unreachable.
 */
using Clients.NewPay.Models;
using Plugin.NewPay.App.Models;

namespace Clients.NewPay.Payment
{
    /// <summary>
    /// Продажи NewPay
    /// </summary>
    public interface IPaymentClient
    {
        SaleResponse Sale(decimal sum);

        StatusResponse Status(string saleToken);

        ReturnResponse Return(string saleToken);
    }

    public class PaymentClient : NewPayClient, IPaymentClient
    {
        public PaymentClient(INewPayConfig config) : base(config)
        {
        }

        /// <summary>
        /// The sale token and QR link in this answer are what NewPayPaymentHandler publishes and
        /// then polls with.
        /// </summary>
        public SaleResponse Sale(decimal sum)
        {
            return Post<SaleResponse>("sale", new { Sum = sum });
        }

        public StatusResponse Status(string saleToken)
        {
            return Post<StatusResponse>("sale/status", new { SaleToken = saleToken });
        }

        public ReturnResponse Return(string saleToken)
        {
            return Post<ReturnResponse>("sale/return", new { SaleToken = saleToken });
        }
    }
}
