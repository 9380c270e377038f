/*
 * Static access point for the plugin's services. A single NinjectController, built with
 * PluginContextModule when the class is first initialized, owns the kernel. Every property
 * resolves its service from that kernel at each read instead of caching it. The two view sessions
 * are told apart by binding names. SetModule and ResetModule pass module changes to the
 * controller, and later reads go through whatever kernel the controller then exposes.
 */
using Awesome.Iiko.ViewSession;
using Clients.NewPay.Pos;
using Clients.NewPay.Payment;
using Ninject;
using Plugin.NewPay.App.DependencyInjection.Controllers;
using Plugin.NewPay.App.DependencyInjection.Modules;
using Plugin.NewPay.App.Models;
using Ninject.Modules;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;

namespace Plugin.NewPay
{
    public static class PluginContext
    {
        /// <summary>
        /// Read through Controller on each access, so it reflects the controller's current kernel.
        /// </summary>
        public static IKernel Kernel => Controller.Kernel;

        #region Api

        public static ILog IikoLogger => Kernel.Get<ILog>();

        /// <summary>
        /// Возвращает сервис учётных данных <see cref="ICredentials"/>.
        /// </summary>
        public static ICredentials Credentials => Kernel.Get<ICredentials>();

        /// <summary>
        /// Возвращает сервис конфигурации <see cref="System.IServiceProvider"/>.
        /// </summary>
        public static System.IServiceProvider Services => Kernel.Get<System.IServiceProvider>();

        /// <summary>
        /// Возвращает сервис лицензирования <see cref="ILicensingService"/>.
        /// </summary>
        public static ILicensingService Licensing => Kernel.Get<ILicensingService>();

        /// <summary>
        /// Операции <see cref="IOperationService"/>.
        /// </summary>
        public static IOperationService Operations => Kernel.Get<IOperationService>();

        /// <summary>
        /// Уведомления <see cref="INotificationService"/>.
        /// </summary>
        public static INotificationService Notifications => Kernel.Get<INotificationService>();

        /// <summary>
        /// Интеграция iikoPlugin <see cref="IPluginIntegrationService"/>.
        /// </summary>
        public static IPluginIntegrationService Integration => Kernel.Get<IPluginIntegrationService>();

        /// <summary>
        /// Конфигурации плагина <see cref="IPluginConfig"/>.
        /// </summary>
        public static IPluginConfig PluginConfig => Kernel.Get<IPluginConfig>();

        public static INewPayConfig NewPayConfig => Kernel.Get<INewPayConfig>();

        #endregion

        /// <summary>
        /// Resolved by binding name; the payment processor uses ViewControllerSecond only when a
        /// non-primary screen exists.
        /// </summary>
        public static IViewSession ViewController => Kernel.Get<IViewSession>("ViewControllerFirst");

        public static IViewSession ViewControllerSecond => Kernel.Get<IViewSession>("ViewControllerSecond");

        public static IPaymentClient PaymentClient => Kernel.Get<IPaymentClient>();

        public static PosClient PosClient => Kernel.Get<PosClient>();

        /// <summary>
        /// This static initializer runs before any property first reaches Controller.
        /// </summary>
        private static readonly NinjectController Controller = new NinjectController(new PluginContextModule());

        public static void Initialize()
        {
            
        }

        public static void ResetModule()
        {
            Controller.ResetModule();
        }

        /// <summary>
        /// Forwards to the controller; services already returned by the properties are not replaced
        /// by this call.
        /// </summary>
        public static void SetModule(NinjectModule module)
        {
            Controller.SetModule(module);
        }
    }
}
