/*
 * Carries a sale token and a request type as a plain data holder.
 */
using Plugin.NewPay.App.Enums;
using System;

namespace Plugin.NewPay.App.Models
{
    /// <summary>
    /// Класс запроса
    /// </summary>
    public class NewPayRequest
    {
        public string SaleToken { get; set; }

        public NewPayRequestType Type { get; set; }

    }
}
