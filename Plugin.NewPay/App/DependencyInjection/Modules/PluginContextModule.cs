/*
 * Ninject bindings for iikoFront host services, the two configuration objects, the two view
 * sessions and the NewPay clients. Host services are read from Resto.Front.Api.PluginContext each
 * time they are resolved, not copied at load.
 */
using Awesome.Iiko.ViewSession;
using Clients.NewPay.Payment;
using Clients.NewPay.Pos;
using Ninject;
using Ninject.Modules;
using Plugin.Extension;
using Plugin.NewPay.App.Helpers;
using Plugin.NewPay.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Api = Resto.Front.Api.PluginContext;

namespace Plugin.NewPay.App.DependencyInjection.Modules
{
    /// <summary>
    /// Привязки сервисов iikoFront, конфигураций и клиентов NewPay
    /// </summary>
    public class PluginContextModule : NinjectModule
    {
        public override void Load()
        {
            Bind<ILog>().ToMethod(c => Api.Log);
            Bind<IOperationService>().ToMethod(c => Api.Operations);
            Bind<INotificationService>().ToMethod(c => Api.Notifications);
            Bind<IPluginIntegrationService>().ToMethod(c => Api.Integration);
            // No scope is given, so every resolution calls AuthenticateByPin again with the
            // configured PIN.
            Bind<ICredentials>().ToMethod(c => Api.Operations.AuthenticateByPin(Consts.IikoUserPin));

            // These are singletons per kernel, so a new kernel built by
            // NinjectController.SetModule loads the configuration again.
            Bind<IPluginConfig>().ToMethod(c => ConfigManager.PluginConfigLoad()).InSingletonScope();
            Bind<INewPayConfig>().ToMethod(c => ConfigManager.NewPayConfigLoad()).InSingletonScope();

            Bind<IViewSession>().ToMethod(c => new ViewSession(true)).Named("ViewControllerFirst");
            Bind<IViewSession>().ToMethod(c => new ViewSession(false)).Named("ViewControllerSecond");

            // Clients are transient but share the kernel's singleton INewPayConfig, so a PosKey
            // set on it reaches every client built later.
            Bind<IPaymentClient>().ToMethod(c => new PaymentClient(c.Kernel.Get<INewPayConfig>()));
            Bind<PosClient>().ToMethod(c => new PosClient(c.Kernel.Get<INewPayConfig>()));
        }
    }
}
