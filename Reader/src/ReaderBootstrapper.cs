/*
 * Builds the Unity container that wires the reader together and resolves objects from it.
 * Configure has to run before Resolve for the registrations to exist. Most types use
 * ContainerControlledLifetimeManager, so each resolves to one shared instance per container, which
 * is how Bridge and the resize timer get the same objects as the rest of the app.
 */
using Weldelix.EventAggregator;
using Reader.Browser;
using Reader.Models;
using Reader.ViewModels;
using Unity;
using Unity.Lifetime;
using Reader.Helpers;

namespace Reader
{
    public class ReaderBootstrapper : IBootstrapper
    {
        private IUnityContainer _container = new UnityContainer();

        public void Configure()
        {
            // Each call replaces the container, so calling Configure again discards earlier
            // registrations and their singleton instances.
            _container = new UnityContainer();
            _container.RegisterType<ReaderViewModel>(new ContainerControlledLifetimeManager());
            _container.RegisterType<SplashScreen>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ReaderView>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<WeldelixLoader>(new ContainerControlledLifetimeManager());
            _container.RegisterType<Models.Weldelix>(new ContainerControlledLifetimeManager());
            // Region and Automation have no lifetime manager, so every Resolve builds a new
            // instance.
            _container.RegisterType<Region>().RegisterType<Automation>();
            _container.RegisterType<UrlInterceptor>(new ContainerControlledLifetimeManager());
            _container.RegisterType<Bridge>(new ContainerControlledLifetimeManager());
        }

        public T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

    }
}
