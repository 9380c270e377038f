/*
 * Adds a host button that registers this cash desk with NewPay and stores the returned key;
 * disposing the handler removes the button.
 */
using System;
using Clients.NewPay.Enums;
using Plugin.NewPay.App.Helpers;
using Resto.Front.Api.UI;
using Log = Serilog.Log;

namespace Plugin.NewPay.App.Handlers.IikoIntegration
{
    /// <summary>
    /// Кнопка регистрации кассы в NewPay
    /// </summary>
    public sealed class ButtonPosSettingHandler : IDisposable
    {
        private readonly IDisposable _button;

        public ButtonPosSettingHandler()
        {
            _button = PluginContext.Integration.AddButton("NewPay: регистрация кассы", RegisterPos);
        }

        private static void RegisterPos(IViewManager viewManager)
        {
            var response = PluginContext.PosClient.Register();
            // A null response, which means the server was unreachable, fails the Code check. The
            // key is saved only after a Success code, and if saving fails the in-memory key stays
            // unchanged.
            if (response?.Code != ResponseCode.Success || !ConfigManager.PosKeySave(response.PosKey))
            {
                Log.Error("Касса не зарегистрирована в NewPay: {@Response}", response);
                viewManager.ShowOkPopup("NewPay", "Не удалось зарегистрировать кассу в NewPay.");
                return;
            }

            PluginContext.NewPayConfig.PosKey = response.PosKey;
            // Logged at Warning so it passes the Warning minimum that NewPayPlugin sets when
            // extended logging is off.
            Log.Warning("Касса зарегистрирована в NewPay");
            viewManager.ShowOkPopup("NewPay", "Касса зарегистрирована в NewPay.");
        }

        public void Dispose()
        {
            _button.Dispose();
        }
    }
}
