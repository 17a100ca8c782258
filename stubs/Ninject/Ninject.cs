// Stand-in for Ninject (not served by any registry here): the kernel, modules and bindings the program uses,
// handing on to Microsoft.Extensions.DependencyInjection, which builds the bound classes.
// Unbound concrete classes are built too, as Ninject does; singletons stay single for the kernel's life.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
    public interface IKernel : IDisposable
    {
        void Load(IEnumerable<INinjectModule> modules);
        IBindingToSyntax<T> Bind<T>();
        object Get(Type service);
        T Get<T>();
        IEnumerable<object> GetAll(Type service);
    }

    public class StandardKernel : IKernel
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly Dictionary<Binding, object> _singletons = new Dictionary<Binding, object>();
        private readonly object _lock = new object();
        private ServiceProvider _provider;

        public StandardKernel(params INinjectModule[] modules)
        {
            Load(modules);
        }

        public void Load(IEnumerable<INinjectModule> modules)
        {
            foreach (var module in modules)
            {
                module.OnLoad(this);
            }
        }

        public IBindingToSyntax<T> Bind<T>()
        {
            lock (_lock)
            {
                var binding = new Binding(typeof(T));
                _bindings.Add(binding);
                _provider = null;
                return new BindingSyntax<T>(binding, this);
            }
        }

        internal void Changed()
        {
            lock (_lock)
            {
                _provider = null;
            }
        }

        private ServiceProvider Provider
        {
            get
            {
                lock (_lock)
                {
                    if (_provider == null)
                    {
                        var services = new ServiceCollection();
                        foreach (var binding in _bindings)
                        {
                            var current = binding;
                            services.AddTransient(binding.Service, sp => Activate(current, sp));
                        }
                        _provider = services.BuildServiceProvider();
                    }
                    return _provider;
                }
            }
        }

        private object Activate(Binding binding, IServiceProvider provider)
        {
            if (binding.Constant != null)
                return binding.Constant;

            if (!binding.Singleton)
                return ActivatorUtilities.CreateInstance(provider, binding.Implementation);

            lock (_singletons)
            {
                object instance;
                if (!_singletons.TryGetValue(binding, out instance))
                {
                    instance = ActivatorUtilities.CreateInstance(provider, binding.Implementation);
                    _singletons[binding] = instance;
                }
                return instance;
            }
        }

        public object Get(Type service)
        {
            var provider = Provider;
            // When a service was bound more than once, GetService gives the last binding here,
            // while Ninject throws an ActivationException because more than one binding matches.
            var instance = provider.GetService(service);
            if (instance != null)
                return instance;
            if (service.IsAbstract || service.IsInterface)
                throw new ActivationException("No binding for " + service.FullName);
            return ActivatorUtilities.CreateInstance(provider, service);
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        public IEnumerable<object> GetAll(Type service)
        {
            return Provider.GetServices(service).Cast<object>().ToArray();
        }

        public void Dispose()
        {
            _provider?.Dispose();
        }
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
    }

    internal class Binding
    {
        public Binding(Type service)
        {
            Service = service;
            Implementation = service;
        }

        public Type Service { get; }
        public Type Implementation { get; set; }
        public object Constant { get; set; }
        public bool Singleton { get; set; }
    }

    internal class BindingSyntax<T> : IBindingToSyntax<T>, IBindingInSyntax<T>
    {
        private readonly Binding _binding;
        private readonly StandardKernel _kernel;

        public BindingSyntax(Binding binding, StandardKernel kernel)
        {
            _binding = binding;
            _kernel = kernel;
        }

        public IBindingInSyntax<T> To<TImplementation>() where TImplementation : T
        {
            _binding.Implementation = typeof(TImplementation);
            _kernel.Changed();
            return this;
        }

        public IBindingInSyntax<T> ToSelf()
        {
            return this;
        }

        public IBindingInSyntax<T> ToConstant(T value)
        {
            _binding.Constant = value;
            _kernel.Changed();
            return this;
        }

        public void InSingletonScope()
        {
            _binding.Singleton = true;
            _kernel.Changed();
        }
    }
}

namespace Ninject.Syntax
{
    public interface IBindingToSyntax<T>
    {
        IBindingInSyntax<T> To<TImplementation>() where TImplementation : T;
        IBindingInSyntax<T> ToSelf();
        IBindingInSyntax<T> ToConstant(T value);
    }

    public interface IBindingInSyntax<T>
    {
        void InSingletonScope();
    }
}

namespace Ninject.Modules
{
    public interface INinjectModule
    {
        void OnLoad(IKernel kernel);
    }

    public abstract class NinjectModule : INinjectModule
    {
        public IKernel Kernel { get; private set; }

        public void OnLoad(IKernel kernel)
        {
            Kernel = kernel;
            Load();
        }

        public abstract void Load();

        protected IBindingToSyntax<T> Bind<T>()
        {
            return Kernel.Bind<T>();
        }
    }
}

namespace CommonServiceLocator.NinjectAdapter
{
    /// <summary>The service locator over a Ninject kernel.</summary>
    public class NinjectServiceLocator : ServiceLocatorImplBase
    {
        public NinjectServiceLocator(Ninject.IKernel kernel)
        {
            Kernel = kernel;
        }

        public Ninject.IKernel Kernel { get; }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            // The key is ignored here: every lookup is by type alone, while the public Ninject
            // adapter asks the kernel for the binding named by the key when one is given.
            return Kernel.Get(serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return Kernel.GetAll(serviceType);
        }
    }
}
