/*
 * Starts the plugin inside iikoFront. Run pushes each disposable it creates onto the caller's
 * stack: the payment-system registration, two UI handlers, and one from Workers. It then logs
 * startup metrics and the machine token. BeforeStats only logs whether the NewPay payment type is
 * found, and startup continues when it is not. Stop does nothing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Plugin.NewPay.App;
using Plugin.NewPay.App.Extensions;
using Plugin.NewPay.App.Handlers.IikoIntegration;
using Plugin.NewPay.App.Handlers.IikoNotifications;
using Plugin.NewPay.App.Processors;
using Plugin.NewPay.App.Workers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.UI;
using ILog = Resto.Front.Api.ILog;

namespace Plugin.NewPay {
    /// <summary>
    /// Подключение плагина к iiko.Front
    /// </summary>
    public static class Main
    {
        /// <summary>
        /// При запуске плагина
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions)
        {
            // Any exception is logged and rethrown, and disposables pushed before the failure stay
            // on the stack.
            try
            {
                // Здесь следует выполнять подписку на события Front.API и реализацию своих обработчиков.

                // подписка на события регистрации типов внешних платежей
                subscriptions.Push(NewPayPaymentProcessor.Register());

                // визуализатор навигации по iikoFront
                subscriptions.Push(new NavigatingScreenEventsHandler());
                subscriptions.Push(new ButtonPosSettingHandler());
                Workers.Initialize(subscriptions);

                BeforeStats();

                Serilog.Log.Warning("Started. MachineToken:{MachineToken}", PluginContext.NewPayConfig.MachineToken);
            }
            catch (Exception exception)
            {
                Serilog.Log.Error(exception, exception.Message);
                throw;
            }
        }

        /// <summary>
        /// При выключении плагина
        /// </summary>
        public static void Stop()
        {
        }

        /// <summary>
        /// Статическая метрика
        /// </summary>
        private static void BeforeStats()
        {
            var credentials = PluginContext.Credentials;
            // This runs outside the try below, so a failure here propagates to Run's catch and
            // aborts startup.
            Serilog.Log.Information("HostRestaurant:{HostRestaurant}", PluginContext.Operations.GetHostRestaurant().ToJson(Formatting.Indented));
            try
            {

                var paymentType = PluginContext.Operations.GetNewPayPaymentType();


                if (paymentType is null)
                {
                    // A missing payment type is only logged, together with every known payment
                    // type, and startup continues.
                    Serilog.Log.Error("Тип оплаты NewPay не найден: {PaymentTypes}", PluginContext.Operations.GetPaymentTypes().ToJson(Formatting.Indented));
                    return;
                }

                Serilog.Log.Information("Тип оплаты NewPay найден: {@Payment}", PluginContext.Operations.GetPaymentTypes());
            }
            catch (Exception e)
            {
                // The catch calls GetPaymentTypes again, and if that call also throws, the
                // exception reaches Run.
                Serilog.Log.Error(e, "Тип оплаты NewPay не найден: {PaymentTypes}", PluginContext.Operations.GetPaymentTypes().ToJson(Formatting.Indented));
            }
        }
    }
}
