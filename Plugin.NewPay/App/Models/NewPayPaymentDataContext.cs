namespace Plugin.NewPay.App.Models
{
    /// <summary>
    /// Контекст данных о оплате
    /// </summary>
    public class NewPayPaymentDataContext
    {
        //Факт прихода денег на сторону iiko
        public bool IsPaid { get; set; }

        //Была ли произведена оплата оффлайн
        public bool IsOffline { get; set; }
        
        //Токен операции NewPay
        public string SaleToken { get; set; }
        
        //Сумма оплаты
        public decimal ResultSum { get; set; }
    }
}
