// Стаб Ninject: ядро с ленивыми, именованными и одиночными привязками модуля.
using System;
using System.Collections.Generic;
using System.Linq;
using Ninject.Activation;
using Ninject.Modules;

namespace Ninject
{
    public interface IKernel
    {
        T Get<T>(string name = null);
    }

    public class StandardKernel : IKernel, IContext
    {
        private readonly List<Binding> _bindings;

        public StandardKernel(NinjectModule module)
        {
            _bindings = module.LoadBindings();
        }

        public IKernel Kernel => this;

        public T Get<T>(string name = null)
        {
            // A missing binding throws InvalidOperationException here, whereas Ninject throws
            // ActivationException and can also self-bind a concrete class; when several bindings
            // match, the first one wins, while Ninject rejects such an ambiguous request.
            var binding = _bindings.FirstOrDefault(item => item.Service == typeof(T) && item.Name == name)
                ?? throw new InvalidOperationException("Нет привязки для " + typeof(T) + " " + name);
            return (T)binding.Resolve(this);
        }
    }
}

namespace Ninject.Activation
{
    public interface IContext
    {
        IKernel Kernel { get; }
    }
}

namespace Ninject.Modules
{
    public abstract class NinjectModule
    {
        private List<Binding> _bindings;

        public abstract void Load();

        internal List<Binding> LoadBindings()
        {
            _bindings = new List<Binding>();
            Load();
            return _bindings;
        }

        protected Binding<T> Bind<T>()
        {
            var binding = new Binding<T>();
            _bindings.Add(binding);
            return binding;
        }
    }

    public abstract class Binding
    {
        internal Type Service;
        internal string Name;

        internal abstract object Resolve(IContext context);
    }

    public sealed class Binding<T> : Binding
    {
        private Func<IContext, T> _method;
        private bool _singleton;
        private bool _created;
        private T _instance;

        public Binding()
        {
            Service = typeof(T);
        }

        public Binding<T> ToMethod(Func<IContext, T> method)
        {
            _method = method;
            return this;
        }

        public Binding<T> Named(string name)
        {
            Name = name;
            return this;
        }

        public Binding<T> InSingletonScope()
        {
            _singleton = true;
            return this;
        }

        internal override object Resolve(IContext context)
        {
            if (!_singleton)
                return _method(context);
            lock (this)
            {
                if (!_created)
                {
                    _instance = _method(context);
                    _created = true;
                }
                return _instance;
            }
        }
    }
}
