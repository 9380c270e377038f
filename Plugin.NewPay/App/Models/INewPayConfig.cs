/*
 * NewPayClient reads these settings on every request; only PosKey is settable, so a newly
 * registered key applies without a reload.
 */
namespace Plugin.NewPay.App.Models
{
    /// <summary>
    /// Настройки подключения к NewPay
    /// </summary>
    public interface INewPayConfig
    {
        string Server { get; }

        string ApiKey { get; }

        string UserToken { get; }

        string PosKey { get; set; }

        string MachineToken { get; }

        bool ManualPayment { get; }

        int PayLifetimeInSecond { get; }
    }
}
