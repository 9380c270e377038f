using Clients.NewPay.Models;
using Plugin.NewPay.App.Models;

namespace Clients.NewPay.Pos
{
    /// <summary>
    /// Регистрация кассы в NewPay
    /// </summary>
    public class PosClient : NewPayClient
    {
        public PosClient(INewPayConfig config) : base(config)
        {
        }

        /// <summary>
        /// Зарегистрировать станцию по MachineToken и получить ключ кассы
        /// </summary>
        public PosResponse Register()
        {
            // Sent as {"MachineToken":...}; the field name comes from the member access.
            return Post<PosResponse>("pos/register", new { Config.MachineToken });
        }
    }
}
