using Clients.NewPay.Enums;

namespace Clients.NewPay.Models
{
    /// <summary>
    /// Общая часть ответов NewPay
    /// </summary>
    public class ResponseBase
    {
        /// <summary>
        /// A reply without Code reads as Success, because Success is the zero value of the enum.
        /// </summary>
        public ResponseCode Code { get; set; }

        /// <summary>
        /// Stays None when the reply omits it, e.g. in successful replies.
        /// </summary>
        public ResponseCodeError CodeError { get; set; }
    }

    /// <summary>
    /// Ответ на создание продажи
    /// </summary>
    public class SaleResponse : ResponseBase
    {
        public string SaleToken { get; set; }

        public string QrLink { get; set; }
    }

    /// <summary>
    /// Ответ о состоянии продажи
    /// </summary>
    public class StatusResponse : ResponseBase
    {
        public SaleStatus Status { get; set; }
    }

    /// <summary>
    /// Ответ на возврат продажи
    /// </summary>
    public class ReturnResponse : ResponseBase
    {
    }

    /// <summary>
    /// Ответ на регистрацию кассы
    /// </summary>
    public class PosResponse : ResponseBase
    {
        public string PosKey { get; set; }
    }
}
