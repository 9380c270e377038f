namespace Plugin.NewPay.App.Enums
{
    /// <summary>
    /// Тип запроса к NewPay
    /// </summary>
    public enum NewPayRequestType
    {
        /// <summary>
        /// Payment is zero, the default value of this enum.
        /// </summary>
        Payment,
        Return
    }
}
