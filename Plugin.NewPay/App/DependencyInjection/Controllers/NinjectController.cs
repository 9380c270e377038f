using Ninject;
using Ninject.Modules;

namespace Plugin.NewPay.App.DependencyInjection.Controllers
{
    /// <summary>
    /// Владелец ядра Ninject плагина
    /// </summary>
    public class NinjectController
    {
        private readonly NinjectModule _module;

        /// <summary>
        /// The module given here is kept so that ResetModule can rebuild the kernel from it after
        /// SetModule swaps in another one.
        /// </summary>
        public NinjectController(NinjectModule module)
        {
            _module = module;
            ResetModule();
        }

        public IKernel Kernel { get; private set; }

        /// <summary>
        /// Заменить модуль привязок
        /// </summary>
        public void SetModule(NinjectModule module)
        {
            // Each call builds a new kernel, so singletons resolved from the previous kernel are
            // not carried over.
            Kernel = new StandardKernel(module);
        }

        /// <summary>
        /// Вернуть исходный модуль привязок
        /// </summary>
        public void ResetModule()
        {
            SetModule(_module);
        }
    }
}
