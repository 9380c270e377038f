using System.Reactive.Subjects;
using Clients.NewPay.Models;

namespace Plugin.NewPay.App.Processors.State
{
    /// <summary>
    /// Текущая продажа NewPay (её QR-ссылка) для попапов кассира и гостя; null, когда продажи нет
    /// </summary>
    public static class PaymentState
    {
        /// <summary>
        /// Starts as null. New subscribers receive the current sale immediately.
        /// </summary>
        public static readonly BehaviorSubject<SaleResponse> Sale = new BehaviorSubject<SaleResponse>(null);
    }
}
