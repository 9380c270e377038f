namespace Clients.NewPay.Enums
{
    /// <summary>
    /// Результат запроса к NewPay
    /// </summary>
    public enum ResponseCode
    {
        /// <summary>
        /// Json.NET reads these from the names in the reply, so renaming a member breaks parsing.
        /// </summary>
        Success,
        Error
    }

    /// <summary>
    /// Причина ошибки NewPay
    /// </summary>
    public enum ResponseCodeError
    {
        /// <summary>
        /// Zero value, left when the reply has no CodeError.
        /// </summary>
        None,
        TransactionRefund,
        TransactionNotPaid,
        OrderNotFound,
        PosNotFound
    }

    /// <summary>
    /// Состояние продажи NewPay
    /// </summary>
    public enum SaleStatus
    {
        Created,
        Paid,
        Refunded
    }
}
